/*
 * Runs one side of a trade with an NPC: allItems lists the goods, and selectedItems is the cart.
 * MoveItem and RemoveItem keep totalPrice in step, and Buy prices are scaled by the NPC's Markup.
 * The button raises the static OnShopAction with Buy or Sell as a callback, and that callback
 * settles money and passes the cart's icons to the other side through UIManager. Sell deals pay
 * the player, while Buy deals pay the NPC. The CanvasGroup alpha drives visibility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window : MonoBehaviour {

    public enum Type {
        Sell,
        Buy
    };

    [SerializeField]
    private Type type;
	[SerializeField]
	private Image photo;
	[SerializeField]
	private Text bottomText;
	[SerializeField]
	private CellHolder allItems;
	[SerializeField]
	private CellHolder selectedItems;
	[SerializeField]
	private Button button;
	[SerializeField]
	private Text discription;
	[SerializeField]
	private Text totalMoney;

	[SerializeField]
	private ScrollRect[] m_ScrollRectArray;

	/// <summary>
	/// The handler must invoke the callback in ShopArgs with the deal's outcome; this class never
	/// settles a deal on its own.
	/// </summary>
	public static event EventHandler<ShopArgs> OnShopAction;

	/// <summary>
	/// Because this event is static, every enabled Window refreshes its money text when any of them
	/// finishes a deal.
	/// </summary>
	public static event EventHandler OnUpdateTotalMoney;
     
	private float totalPrice;
	private CanvasGroup view;
	private NPC curNPC;

	/// <summary>
	/// view is assigned in Awake, so reading this before Awake throws a NullReferenceException.
	/// </summary>
	public bool isActive {
		get {
			return view.alpha == 1f;
		}
	}

	private void ShopAction(ShopArgs args) {
		if (OnShopAction != null)
			OnShopAction(this, args);
	}

	private void UpdateTotalMoney() {
		if (OnUpdateTotalMoney != null)
			OnUpdateTotalMoney(this, EventArgs.Empty);
	}

	/// <summary>
	/// Sell windows also follow equipping and item use, so worn or used-up items leave the sale
	/// list; OnDisable removes the same handlers.
	/// </summary>
	private void OnEnable() {
		OnUpdateTotalMoney += UpdateMoneyText;
		if (type == Type.Sell) {
			Equpment.Instance.OnWearItem += RemoveFromSale;
			EventManager.Instance.OnUseItem += UpdateAllItems;
		}
		EventManager.Instance.OnItemBacklight += allItems.ChangeItemBacklight;
		EventManager.Instance.OnHighlightWeaponItemForAmmo += HighlightWeaponForAmmo;
		EventManager.Instance.OnPropertiesPopupStateChanged += OnPropertyesWindowStateChanged;
	}

	private void OnPropertyesWindowStateChanged(bool state) {
		button.interactable = !state;
	}

	private void OnDisable() {
		OnUpdateTotalMoney -= UpdateMoneyText;
		if (type == Type.Sell) {
			Equpment.Instance.OnWearItem -= RemoveFromSale;
			EventManager.Instance.OnUseItem -= UpdateAllItems;
		}
		EventManager.Instance.OnPropertiesPopupStateChanged -= OnPropertyesWindowStateChanged;
		EventManager.Instance.OnHighlightWeaponItemForAmmo -= HighlightWeaponForAmmo;
		EventManager.Instance.OnItemBacklight -= allItems.ChangeItemBacklight;
	}

	/// <summary>
	/// Gathers icons of weapons whose Ammo equals the given ammo, from the cart first and then from
	/// the full list.
	/// </summary>
	public List<IconItem> GetWeaponIcons(AmmoItem ammo) {
		var predicate = new Predicate<IconItem>(x => {
			var item = x.Item as WeaponItem;
			if (item == null)
				return false;
			return item.Ammo.Equals(ammo);
		});

		var returnList = selectedItems.icons.FindAll(predicate);
		var secondList = allItems.icons.FindAll(predicate);

		returnList.AddRange(secondList);

		return returnList;
	}

	private void HighlightWeaponForAmmo(BaseItem ammo, bool state) {
		var itemList = GetWeaponIcons(ammo as AmmoItem);

		for (int i = 0; i < itemList.Count; i++) {
			var x = itemList[i]; 
			EventManager.Instance.ItemBacklight(x.Item, state);
		}
	}

	/// <summary>
	/// Expects icon.Item to be a UsedItem, because the cast throws otherwise; an item used down to
	/// a count of 0 is taken off the list.
	/// </summary>
	private void UpdateAllItems(IconItem icon) {
		if (isActive) {
			allItems.RecalculateWeight();
			if (((UsedItem)(icon.Item)).Count == 0) {
				allItems.MoveIcon(icon, false);
			}
		}
	}

	/// <summary>
	/// Wires the button and weight callbacks, then fills both labels; a window saved with alpha 1
	/// is hidden at start.
	/// </summary>
	void Awake() {
		button.onClick.AddListener(OnButtonClick);
		view = GetComponent<CanvasGroup>();
		allItems.OnUpdateWeight = UpdateBottomTextLabel;
		selectedItems.OnUpdateWeight = UpdateTopTextLabel;
		UpdateBottomTextLabel();
		UpdateTopTextLabel();

		if (isActive)
			SetActive(false);

	}

	/// <summary>
	/// A total of zero or less does nothing; otherwise the OnShopAction handler decides and calls
	/// Buy or Sell back.
	/// </summary>
	private void OnButtonClick() {
		if (totalPrice <= 0)
			return;
		if (type == Type.Buy)
			ShopAction(new ShopArgs(type, totalPrice, Buy));
		else
			ShopAction(new ShopArgs(type, totalPrice, Sell));
	}

	/// <summary>
	/// On success the NPC gets totalPrice, the cart's icons go to the sell side and the cart
	/// empties; on failure only a message is posted.
	/// </summary>
	private void Buy(bool success) {
		if (success) {
			curNPC.Money += totalPrice;
			totalPrice = 0;
			foreach (var x in selectedItems.icons) {
                selectedItems.MoveIcon(x, true);
                UIManager.Instance.AddSellIcon(x);
			}
			selectedItems.Clear();
			UpdateTotalMoney();
			AudioManager.Instance.PlaySound("onBuyClick");
		} else {
			EventManager.Instance.PostMessage("Недостаточно денег для покупки");
		}
	}

	/// <summary>
	/// If the NPC cannot pay, ForceSell is offered through TryForceSell along with the NPC's money.
	/// </summary>
	private void Sell(bool success) {
		if (success) {
			Player.Instance.Money += totalPrice;
			totalPrice = 0;
			foreach (var x in selectedItems.icons) {
                selectedItems.MoveIcon(x, true);
                UIManager.Instance.AddBuyIcon(x);
			}
			selectedItems.icons.Clear();
			UpdateTotalMoney();
		    AudioManager.Instance.PlaySound("onSellClick");
		} 
        else {
			EventManager.Instance.TryForceSell(ForceSell, curNPC.Money);
		}
	}

	/// <summary>
	/// Sells the cart for whatever the NPC holds: the player gets all of the NPC's money, and both
	/// that money and totalPrice become 0.
	/// </summary>
	private void ForceSell() {
		if (curNPC != null) {
			Player.Instance.Money += curNPC.Money;
			curNPC.Money = totalPrice = 0;
			foreach (var x in selectedItems.icons) {
			    selectedItems.MoveIcon(x, true);
                UIManager.Instance.AddBuyIcon(x);
			}
			selectedItems.icons.Clear();
			UpdateTotalMoney();
		}
	}

	/// <summary>
	/// Showing the window also refreshes the money text and scrolls every list to the top, where
	/// normalized position is 1.
	/// </summary>
	public void SetActive(bool enable) {
		view.alpha = enable ? 1 : 0;
		view.interactable = enable;
		view.blocksRaycasts = enable;

		if (enable) {
			UpdateMoneyText();

			foreach (var item in m_ScrollRectArray)
				if (item != null)
					item.verticalNormalizedPosition = 1;
		}
	}

	public void CreateItem(BaseItem item) {
		allItems.CreateItem(item);
 	}

	public void SetPhoto(Sprite sprite) {
		if (photo != null) {
			if (sprite != null) {
				photo.sprite = sprite;
				if (!photo.enabled)
					photo.enabled = true;
			} else if (photo.enabled)
				photo.enabled = false;
		}
	}

	public void LoadItems(NPC npc) {
		curNPC = npc;
		foreach (var item in npc.GetItems()) {
			allItems.CreateItem(item, true);
		}
	}

	/// <summary>
	/// Every inventory icon joins the list, but an icon the player is wearing gets positioned only
	/// if its WearType has the QuickSelect flag.
	/// </summary>
	public void AddIcons(NPC npc) {
		curNPC = npc;
		var icons = Inventory.Instance.GetIcons();
		allItems.icons.AddRange(icons);

		foreach (var x in icons) {
			if (x.Item.wearState == WearState.Player) {
				if ((x.Item.WearType & WearTypes.QuickSelect) != WearTypes.QuickSelect) {
					continue;
				}
			}
			if (x.Item.wearState == WearState.Player) {
				allItems.SetItemPosition(x);
				x.Item.wearState = WearState.Player;
			}
			else {
				allItems.SetItemPosition(x);
			}
		}
	
		allItems.RecalculateWeight(); 
	}

	/// <summary>
	/// Returns every listed and carted item to the NPC, destroys both sets of icons and resets the
	/// total.
	/// </summary>
	public void CloseBuyWindow() {
		foreach (var x in allItems.icons) {
			curNPC.AddItem(x.Item);
		}
		foreach (var x in selectedItems.icons) {
			curNPC.AddItem(x.Item);
		}
		allItems.DestroyItems();
		selectedItems.DestroyItems();
		totalPrice = 0;
		UpdateTopTextLabel(); 
	}

	private void DestroyItem(IconItem item, CellHolder holder) {
		holder.icons.Remove(item);
		Destroy(item.gameObject);
	}

	/// <summary>
	/// The null filter also drops icons whose objects were destroyed, since Unity objects then
	/// compare equal to null. Each callback removes the icon from its holder and destroys it.
	/// </summary>
	public void CloseSellWindow() {
		allItems.icons.RemoveAll(icon => icon == null);
		selectedItems.icons.RemoveAll(icon => icon == null);

		Inventory.Instance.AddIcons(allItems.icons, item => DestroyItem(item, allItems));
		Inventory.Instance.AddIcons(selectedItems.icons, item => DestroyItem(item, selectedItems));
		
		totalPrice = 0;
		UpdateTopTextLabel();
		allItems.Clear();
		selectedItems.Clear();
 	}

	/// <summary>
	/// A partial stack is split: the source keeps the rest, and a copy holding count goes to the
	/// cart and is priced. For example, moving 3 of 10 leaves 7 and adds the price of 3. A whole
	/// stack or a non-stackable item moves its own icon.
	/// </summary>
	public void MoveItem(IconItem icon, int count) {
		var item = icon.Item as StackableItem;
		if (item != null) {
			if (item.Count == count) {
				allItems.MoveIcon(icon, true);
				allItems.icons.Remove(icon);
				selectedItems.AddIcon(icon, count, true);
			} else {
				item.Count -= count;
				item = item.Copy(count);
				selectedItems.CreateItem(item, true);
				allItems.RecalculateWeight();
			}
		} else {
			allItems.MoveIcon(icon, true);
			allItems.icons.Remove(icon);
			selectedItems.AddIcon(icon, count, true);
		}

		if (type == Type.Sell) {
			if (item != null)
				totalPrice += item.TotalPrice;
			else
				totalPrice += icon.Item.TotalPrice;
		} else {
			if (item != null)
				totalPrice += item.TotalPrice * curNPC.Markup;
			else
				totalPrice += icon.Item.TotalPrice * curNPC.Markup;
		}
		UpdateTopTextLabel();
	}
    
	/// <summary>
	/// Mirrors MoveItem and subtracts the price of the returned part, so a round trip leaves
	/// totalPrice unchanged while prices and Markup stay the same.
	/// </summary>
	public void RemoveItem(IconItem icon, int count) {
		var item = icon.Item as StackableItem;
		if (item != null) {
			if (item.Count == count) {
				selectedItems.MoveIcon(icon, true);
				selectedItems.icons.Remove(icon);
				allItems.AddIcon(icon, count, true);
			} else {
				item.Count -= count;
				item = item.Copy(count);
				allItems.CreateItem(item, true);
				selectedItems.RecalculateWeight();
			}
		} else {
			selectedItems.MoveIcon(icon, true);
			selectedItems.icons.Remove(icon);
			allItems.AddIcon(icon, count, true);
		}

		if (type == Type.Sell) {
			if (item != null)
				totalPrice -= item.TotalPrice;
			else
				totalPrice -= icon.Item.TotalPrice;
		} else {
			if (item != null)
				totalPrice -= item.TotalPrice * curNPC.Markup;
			else
				totalPrice -= icon.Item.TotalPrice * curNPC.Markup;
		}
		UpdateTopTextLabel();
	}

	public void AddIcon(IconItem icon) {
		allItems.AddIcon(icon, icon.Item.Count, true);
	}

	/// <summary>
	/// The weight caps are fixed in the text: 70 for Sell and 100 for Buy.
	/// </summary>
	private void UpdateBottomTextLabel() {
		if (type == Type.Sell)
			bottomText.text = string.Format("Общий вес: {0:N2} кг (max {1:N2} кг)",
				allItems.TotalWeight,
				70f);
		else
			bottomText.text = string.Format("Общий вес: {0:N2} кг (max {1:N2} кг)",
				allItems.TotalWeight, 100f);
	}

	private void UpdateTopTextLabel() {
		discription.text = string.Format("{0:N2} RU ({1:N2} кг)", totalPrice, selectedItems.TotalWeight);
	}

	/// <summary>
	/// A Buy window reads curNPC, so LoadItems or AddIcons must set it before this runs.
	/// </summary>
	private void UpdateMoneyText() {
		if (type == Type.Sell) {
			totalMoney.text = string.Format("{0:N2} RU", Player.Instance.Money);
		} else {
			totalMoney.text = string.Format("{0:N2} RU", curNPC.Money);
		}
	}

	private void UpdateMoneyText(object sender, EventArgs args) {
		if (type == Type.Sell) {
			totalMoney.text = string.Format("{0:N2} RU", Player.Instance.Money);
		} else {
			totalMoney.text = string.Format("{0:N2} RU", curNPC.Money);
		}
	}

	public void AddForSale(IconItem icon) {
		if (isActive) {
			allItems.SetItemPosition(icon);
		}
	}

	/// <summary>
	/// While the window is shown, only non-stackable items leave the sale list when worn.
	/// </summary>
	private void RemoveFromSale(IconItem icon) {
		if (isActive && type == Type.Sell && !(icon.Item is StackableItem)) {
			allItems.MoveIcon(icon, false);
		}
	}


	public void ChangeAllItemBacklight(IconItem item, bool enable) {
		allItems.ChangeItemBacklight(item, enable);
	}

	public void ChangeSelectedItemBacklight(IconItem item, bool enable) {
		selectedItems.ChangeItemBacklight(item, enable);
	}

}
