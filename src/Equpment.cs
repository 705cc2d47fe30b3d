/*
 * Manages the worn-items panel: body and armor frames collected from two holders, plus a row of
 * quick-select frames. CreateItem puts an item back into the slot stored in the item and raises
 * OnCreateItem. AddItem takes the first free matching frame and raises OnWearItem. RemoveItem and
 * DropItem free frames, but taking off a weapon happens in two steps: RemoveItem stores the
 * callback, and RemoveWeapon later frees the frame and runs it. quickSelectItemCounter tracks
 * occupied quick slots, and each of the four events schedules one delayed unload of unused assets.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(CanvasGroup))]
public class Equpment : Singleton<Equpment>
{
	/// <summary>
	/// clearDelay is built on first use by ClearDelay. clearCoroutine stays non-null while an
	/// unload is waiting, so events within the 0.5 s wait share one unload.
	/// </summary>
	private WaitForSeconds clearDelay;
	private Coroutine clearCoroutine;

	/// <summary>
	/// Pairs one armor feature type with the label that shows its summed power.
	/// </summary>
	[Serializable]
	private class ArmorFeatureView
	{
		[SerializeField] private ArmorFeature.TYPE type;
		[SerializeField] private Text text;

		public ArmorFeature.TYPE Type
		{
			get { return type; }
		}

		public void Update(int power)
		{
			text.text = power.ToString();
		}

		public void Reset()
		{
			text.text = 0.ToString();
		}
	}
	
	public event EventManager.IconAction OnCreateItem;
	public event EventManager.IconAction OnWearItem;
	public event EventManager.IconAction OnTakeOffItem;
	public event EventManager.IconAction OnDropItem;

	[SerializeField] private WearState holderWear;
	[SerializeField] private Button exitButton;
	[SerializeField] private ArmorFeatureView[] armorFeatureView;
	[SerializeField] private Text armorText;
	[SerializeField] private RectTransform bodyHolder;
	[SerializeField] private RectTransform armorItemsHolder;
	[SerializeField] private RectTransform quickSelectHolder;
	
	/// <summary>
	/// Body frames come first, then armor frames, and every search takes the first match in that
	/// order.
	/// </summary>
	private List<EqupmentFrame> bodyFrame;
	private EqupmentFrameQuickSelect[] quickSelectFrame;
	/// <summary>
	/// Incremented on each quick-select placement and decremented by RemoveQuickSelectItem and both
	/// UpdateQuickSelect overloads.
	/// </summary>
	private int quickSelectItemCounter;
	private CanvasGroup view;

	private WaitForSeconds ClearDelay
	{
		get
		{
			if (clearDelay == null)
			{
				clearDelay = new WaitForSeconds(0.5f);
			}
			return clearDelay;
		}
	}

	public bool isActive
	{
		get { return view.alpha == 1; }
	}

	/// <summary>
	/// True while fewer items are counted than there are frames; with 4 frames and 3 counted, 4 - 3
	/// = 1 &gt; 0.
	/// </summary>
	public bool CanPutOnQuickSelect
	{
		get
		{
			return (quickSelectFrame.Length - quickSelectItemCounter) > 0;
		}
	}

	public void TakeOffItem(IconItem item)
	{
		SendTakeOffItem(item);
	}
	
	/// <summary>
	/// Stored by RemoveItem for weapons and invoked by RemoveWeapon once the frame is freed.
	/// </summary>
	private System.Action OnWeaponTakeOffDone;

	private void SendCreateItem(IconItem item)
	{
		if(OnCreateItem != null)
			OnCreateItem(item);
	}

	private void SendWearItem(IconItem item)
	{
		if(OnWearItem != null)
			OnWearItem(item);
	}

	private void SendTakeOffItem(IconItem item)
	{
		if(OnTakeOffItem != null)
			OnTakeOffItem(item);
	}

	private void SendDropItem(IconItem item)
	{
		if(OnDropItem != null)
			OnDropItem(item);
	}
	
	private void Awake()
	{
		view = GetComponent<CanvasGroup>();

		bodyFrame = new List<EqupmentFrame>(bodyHolder.GetComponentsInChildren<EqupmentFrame>());
		bodyFrame.AddRange(armorItemsHolder.GetComponentsInChildren<EqupmentFrame>());

		quickSelectFrame = quickSelectHolder.GetComponentsInChildren<EqupmentFrameQuickSelect>();
		for (int i = 0; i < quickSelectFrame.Length; i++)
		{
			// Frames report when they empty themselves, which lowers the counter.
			quickSelectFrame[i].OnEmpty = UpdateQuickSelect;
		}
		
		exitButton.onClick.AddListener(OnExitButtonClick);
	}
	
	private void OnPropertyesWindowStateChanged(bool state)
	{
		exitButton.interactable = !state;
	}


	/// <summary>
	/// Hides the panel if the scene starts with it visible; canBeOpened does not block hiding.
	/// </summary>
	private void Start()
	{
		if(isActive)
			SetActive(false);
	}
	
	/// <summary>
	/// Set by inventory-access events and reset to true after a level reload; it blocks only
	/// opening.
	/// </summary>
	private bool canBeOpened = true;
	private void OnLevelReloaded()
	{
		canBeOpened = true;
	}

	/// <summary>
	/// The icon is ignored; the parameter only matches IconAction so that one method can subscribe
	/// to all four events.
	/// </summary>
	private void UnloadAssets(IconItem item)
	{
		if (clearCoroutine == null)
			clearCoroutine = StartCoroutine(DoUnloadAssets());
	}

	private System.Collections.IEnumerator DoUnloadAssets()
	{
		yield return ClearDelay;
		
		Resources.UnloadUnusedAssets();
		clearCoroutine = null;
	}

	private void OnEnable()
	{
		EventManager.Instance.OnPropertiesPopupStateChanged += OnPropertyesWindowStateChanged;
		
		EventManager.Instance.OnInventoryAccessStateChanged += OnInventoryAccessStateChanged;
		EventManager.Instance.OnLevelReloadEnd += OnLevelReloaded;
		// The panel subscribes to its own events so every wear, take-off, create or drop leads to
		// an asset unload.
		OnWearItem += UnloadAssets;
		OnTakeOffItem += UnloadAssets;
		OnCreateItem += UnloadAssets;
		OnDropItem += UnloadAssets;
	}

	private void OnDisable()
	{
		EventManager.Instance.OnPropertiesPopupStateChanged -= OnPropertyesWindowStateChanged;
		
		EventManager.Instance.OnInventoryAccessStateChanged -= OnInventoryAccessStateChanged;
		EventManager.Instance.OnLevelReloadEnd -= OnLevelReloaded;
		OnWearItem -= UnloadAssets;
		OnTakeOffItem -= UnloadAssets;
		OnCreateItem -= UnloadAssets;
		OnDropItem -= UnloadAssets;
	}
	
	private void OnInventoryAccessStateChanged(bool newState)
	{
		canBeOpened = newState;
	}

	public void SetActive(bool enable)
	{
		if(enable && !canBeOpened)
			return;

		view.alpha = enable ? 1 : 0;
		view.blocksRaycasts = enable;
		view.interactable = enable;
	}
	
	private void OnExitButtonClick()
	{
		UIManager.Instance.OnEqupmentExitClick();
	}

	/// <summary>
	/// Restores an item to the slot it already has. Quick-select items use currentSlot directly as
	/// the frame index. For weapons, slot 0 goes to the first LeftHand frame and slot 1 to the
	/// first RightHand frame, and any other value places nothing. Armor goes to the first free
	/// frame whose WearType covers all of the item's bits.
	/// </summary>
	public void CreateItem(IconItem icon)
	{
		// The quick-select flag is tested first, so an item with both that flag and a hand flag is
		// treated as quick-select.
		if ((icon.Item.WearType & WearTypes.QuickSelect) == WearTypes.QuickSelect)
		{
			var item = (UsedItem) icon.Item;

			icon.Item.wearState = holderWear;

			quickSelectFrame[item.currentSlot].SetIcon(icon);
			SendCreateItem(icon);
			quickSelectItemCounter ++;
		}
		else if ((icon.Item.WearType & (WearTypes.LeftHand | WearTypes.RightHand)) != 0)
		{
			var item = (WeaponItem) icon.Item;
			
			if (item.currentSlot == 0)
			{
				// Unlike the armor branch, this search does not check Full; it takes the first
				// LeftHand frame it finds.
				for (int i = 0; i < bodyFrame.Count; i++)
				{
					if ((bodyFrame[i].WearType & WearTypes.LeftHand) == WearTypes.LeftHand)
					{
						icon.Item.wearState = holderWear;
						SetWeaponImage(icon, bodyFrame[i]);
						bodyFrame[i].SetIcon(icon);
						
					
						SendCreateItem(icon);
					
						break;
					}
				}
			}
			else if (item.currentSlot == 1)
			{
				for (int i = 0; i < bodyFrame.Count; i++)
				{
					if ((bodyFrame[i].WearType & WearTypes.RightHand) == WearTypes.RightHand)
					{
						icon.Item.wearState = holderWear;
						SetWeaponImage(icon, bodyFrame[i]);
						bodyFrame[i].SetIcon(icon);
						

						SendCreateItem(icon);
						
						break;
					}
				}
			}
		}
		else if ((icon.Item.WearType & (WearTypes.Head | WearTypes.Body | WearTypes.Legs | WearTypes.ArmorSlot)) != 0)
		{
			for (int i = 0; i < bodyFrame.Count; i++)
			{
				if (!bodyFrame[i].Full && (bodyFrame[i].WearType & icon.Item.WearType) == icon.Item.WearType)
				{
					icon.Item.wearState = holderWear;
					SetItemImage(icon, bodyFrame[i]);
					bodyFrame[i].SetIcon(icon);
					
				
					SendCreateItem(icon);

					break;
				}
			}
		}
	}

	/// <summary>
	/// Unlike CreateItem, this picks the first free frame. For quick-select items it writes the
	/// chosen index into currentSlot, so a later CreateItem restores the same slot. If no frame is
	/// free, nothing is placed and no event is raised.
	/// </summary>
	public void AddItem(IconItem icon)
	{
		if ((icon.Item.WearType & WearTypes.QuickSelect) == WearTypes.QuickSelect)
		{
			var item = (UsedItem) icon.Item;

			for (int i = 0; i < quickSelectFrame.Length; i++)
			{
				if (!quickSelectFrame[i].Full)
				{
					item.currentSlot = i;
					Debug.Log(item + " slot: " + i);

					icon.Item.wearState = holderWear;
					quickSelectFrame[i].SetIcon(icon);
					SendWearItem(icon);
					quickSelectItemCounter ++;

					break;
				}
			}
		}
		else if ((icon.Item.WearType & (WearTypes.LeftHand | WearTypes.RightHand)) != 0)
		{
				// Weapons take the first free frame that accepts either hand; currentSlot is not
				// updated here.
				for (int i = 0; i < bodyFrame.Count; i++)
				{
					if(!bodyFrame[i].Full && (bodyFrame[i].WearType & (WearTypes.LeftHand | WearTypes.RightHand)) != 0)
				{
					icon.Item.wearState = holderWear;
					SetWeaponImage(icon, bodyFrame[i]);
					bodyFrame[i].SetIcon(icon);

					SendWearItem(icon);

					break;
				}
			}
		}
		else if ((icon.Item.WearType & (WearTypes.Head | WearTypes.Body | WearTypes.Legs | WearTypes.ArmorSlot)) != 0)
		{
			for (int i = 0; i < bodyFrame.Count; i++)
			{
				if(!bodyFrame[i].Full && (bodyFrame[i].WearType & icon.Item.WearType) == icon.Item.WearType)
				{
					icon.Item.wearState = holderWear;
					SetItemImage(icon, bodyFrame[i]);
					bodyFrame[i].SetIcon(icon);

					SendWearItem(icon);
					
					break;
				}
			}
		}
	}

	/// <summary>
	/// Centers the icon, gives it the frame's sizeDelta with width and height swapped, and rotates
	/// it by -90 degrees. With a frame sizeDelta of 100x300 the icon gets 300x100, which the
	/// rotation turns upright to fit the frame.
	/// </summary>
	private void SetWeaponImage(IconItem icon, EqupmentFrame frame)
	{
		icon.transform.SetParent(frame.transform, false);
		
		var rectTranform = (RectTransform) icon.transform;
		rectTranform.anchorMin = rectTranform.anchorMax = new Vector2(0.5f, 0.5f);
		rectTranform.offsetMin = rectTranform.offsetMax = Vector2.zero;
		
		RectTransform frameRectTranform = (RectTransform) frame.transform;
		rectTranform.sizeDelta = new Vector2(frameRectTranform.sizeDelta.y, frameRectTranform.sizeDelta.x);
		
		rectTranform.localEulerAngles = new Vector3(0f, 0f, -90f);
	}
	
	/// <summary>
	/// Stretches the icon to fill the frame exactly, with zero offsets.
	/// </summary>
	private void SetItemImage(IconItem item, EqupmentFrame frame)
	{
		item.transform.SetParent(frame.transform, false);

		RectTransform rectTranform = (RectTransform) item.transform;
		rectTranform.anchorMin = Vector2.zero;
		rectTranform.anchorMax = Vector2.one;
		rectTranform.sizeDelta = Vector2.zero;
		
		rectTranform.offsetMin = Vector2.zero;
		rectTranform.offsetMax = Vector2.zero;
	}

	/// <summary>
	/// Quick-select and armor items are removed at once and the callback runs before this returns.
	/// A weapon only stores the callback, which replaces any earlier one, and raises OnTakeOffItem;
	/// its frame stays full until RemoveWeapon is called.
	/// </summary>
	public void RemoveItem(IconItem icon, Action callback = null)
	{
		if ((icon.Item.WearType & WearTypes.QuickSelect) == WearTypes.QuickSelect)
		{
			RemoveQuickSelectItem(icon);
			SendTakeOffItem(icon);

			if (callback != null)
				callback();
		}
		else if (icon.Item is WeaponItem)
		{
			OnWeaponTakeOffDone = callback;
			SendTakeOffItem(icon);
		}
		else
		{
			RemoveBodyItem(icon);
			SendTakeOffItem(icon);

			if (callback != null)
				callback();
		}
	}

	public void RemoveWeapon(IconItem icon)
	{
		RemoveBodyItem(icon);

		if (OnWeaponTakeOffDone != null)
			OnWeaponTakeOffDone();
	}

	private void RemoveBodyItem(IconItem icon)
	{
		for (int i = 0; i < bodyFrame.Count; i++)
		{
			// Frames are matched by item reference, so the frame is found even when a different
			// icon shows the same item.
			if (bodyFrame[i].Full && ReferenceEquals(bodyFrame[i].IconItem.Item, icon.Item))
			{
				// Unity's bool conversion skips destroyed icons; for weapons it undoes the
				// rotation added by SetWeaponImage.
				if (icon)
				{
					RectTransform rectTr = (RectTransform) icon.transform;
					if ((icon.Item.WearType & (WearTypes.LeftHand | WearTypes.RightHand)) != 0)
						rectTr.localEulerAngles = Vector3.zero;
				}

				bodyFrame[i].RemoveIcon();
				break;
			}
		}
	}

	private void RemoveQuickSelectItem(IconItem item)
	{
		for (int i = 0; i < quickSelectFrame.Length; i++)
		{
			// Quick-select frames are matched by icon reference, not by item.
			if (quickSelectFrame[i].IconItem == item)
			{
				quickSelectFrame[i].RemoveIcon();

				quickSelectItemCounter--;
				
				break;
			}
		}
	}

	/// <summary>
	/// Frees the frame at once for every kind of item, weapons included, and runs no callback.
	/// </summary>
	public void DropItem(IconItem icon)
	{
		if ((icon.Item.WearType & WearTypes.QuickSelect) == WearTypes.QuickSelect)
		{
			RemoveQuickSelectItem(icon);
		}
		else
		{
			RemoveBodyItem(icon);
		}
		
		SendDropItem(icon);
	}

	public void UpdateArmor(int armor)
	{
		armorText.text = armor.ToString();
	}

	/// <summary>
	/// Each view shows the sum of Power over the features of its type: two with Power 5 and 3 show
	/// 8, and none shows 0.
	/// </summary>
	public void UpdateArmorFeatureView(List<ArmorFeature> featuresHolder)
	{
		List<ArmorFeature> list = null;
		foreach (var featureView in armorFeatureView)
		{
			list = featuresHolder.FindAll((ArmorFeature feature) => { return feature.Type == featureView.Type; });

			if (list != null)
			{
				int sumPower = 0;
				foreach (var item in list)
				{
					sumPower += item.Power;
				}

				featureView.Update(sumPower);
			}
			else
			{
				featureView.Reset();
			}
		}
	}

	private void UpdateQuickSelect()
	{
		quickSelectItemCounter--;
		Debug.Log("UpdateQuickSelect counter " + quickSelectItemCounter);
	}

	/// <summary>
	/// Clears every quick-select frame whose item equals the given one and lowers the counter once
	/// per match.
	/// </summary>
	private void UpdateQuickSelect(BaseItem item)
	{
		for (int i = 0; i < quickSelectFrame.Length; i++)
		{
			if(quickSelectFrame[i].IconItem != null && quickSelectFrame[i].IconItem.Item.Equals(item))
			{
				quickSelectFrame[i].RemoveIcon();
				quickSelectItemCounter --;
				Debug.Log("UpdateQuickSelect BaseItem counter" + quickSelectItemCounter);
			}	
		}
	}

	/// <summary>
	/// Returns the sprite of the first body frame holding an item equal to the weapon, or null if
	/// the weapon is not worn.
	/// </summary>
	public Sprite GetSprite(WeaponItem weapon)
	{
		EqupmentFrame frame = bodyFrame.Find((EqupmentFrame frm) => {return frm.IconItem != null && frm.IconItem.Item.Equals(weapon);});

		if(frame != null)
			return frame.IconItem.Image.sprite;

		return null;
	}

	/// <summary>
	/// A single shared bit is enough here, whereas AddItem needs the frame to cover all of the
	/// item's armor bits; the frame must also be free and its component enabled.
	/// </summary>
	public bool CanPutOn(WearTypes type)
	{
		bool canPutOn = false;

		for (int i = 0; i < bodyFrame.Count; i++)
		{
			if((bodyFrame[i].WearType & type) != 0)
			{
				if(!bodyFrame[i].Full && bodyFrame[i].enabled)
				{
					canPutOn = true;
					break;
				}
			}
		}

		return canPutOn;
	}

	/// <summary>
	/// Removes a quick-select item when the whole stack is used: with Count 2, count 2 removes it
	/// and count 1 leaves it.
	/// </summary>
	public void UpdateQuickSelect(IconItem icon, int count)
	{
		if ((icon.Item.WearType & WearTypes.QuickSelect) != 0 && icon.Item.Count == count)
		{
			RemoveItem(icon);
		}
	}

	public void SetQuickSelectActive(EqupmentFrameQuickSelect.STATE state)
	{
		for (int i = 0; i < quickSelectFrame.Length; i++)
	{
		quickSelectFrame[i].State = state;
		}
	}
}
