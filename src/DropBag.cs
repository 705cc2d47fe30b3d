/*
 * Shows the contents of a Box as a panel the player can move items in and out of. Open moves every
 * item of the box into cellHolder and empties the box, so while the panel is open the items live
 * only as icons. SetActive(false) puts whatever icons remain back into the box, destroys the icons
 * and closes the box. Items move between the bag and the Inventory singleton one icon or one
 * partial stack at a time, and the take-all button is shown only while the bag holds icons. When
 * the open box is a Workbench, two extra buttons pass the bag's icons to its assembly or
 * disassembly step.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(CanvasGroup))]
public sealed class DropBag : Singleton<DropBag>
{
	/// <summary>
	/// Raised by AddItemFromInventory with the item that ended up in the bag, which is the split
	/// copy when only part of a stack was moved.
	/// </summary>
	public event EventManager.ItemAction OnGetItem;

	[SerializeField] private Image photo;
	[SerializeField] private Text weight;
	[SerializeField] private Button takeAll;
	[SerializeField] private Button craftButton; 
	[SerializeField] private Button disasembleButton;
	[SerializeField] private ScrollRect m_scrollRect;
	[SerializeField] private CellHolder cellHolder;
	[SerializeField] private Localization.LocalizedStringBundle weightString;

	/// <summary>
	/// The panel's visibility flag: isActive reads its alpha and SetActive writes it.
	/// </summary>
	private CanvasGroup view;
	/// <summary>
	/// Set by Open and reset to null by SetActive(false); code that uses Box expects Open to have
	/// run first.
	/// </summary>
	private Box m_Box;


	protected Box Box
	{
		get
		{
			return m_Box;
		}
	}

	public bool isActive
	{
		// An exact float comparison works here because SetActive only ever writes 0 or 1.
		get { return view.alpha == 1; }
	}

	
	private void Awake()
	{
		view = GetComponent<CanvasGroup>();
		takeAll.onClick.AddListener(TakeAllButtonClick);

		// cellHolder calls back whenever its weight changes, so the label follows every add, move
		// and split.
		cellHolder.OnUpdateWeight = UpdateTextLabel;

		// The photo starts hidden; Open shows it only when the box supplies a sprite.
		if (photo != null && photo.enabled)
			photo.enabled = false;
	}

	/// <summary>
	/// While the properties popup is open (state true) the bag's buttons are disabled, and they are
	/// re-enabled when it closes; craft and disassemble are optional references, so each is checked
	/// first.
	/// </summary>
	private void OnActionPopupStateChanged(bool state)
	{
		takeAll.interactable = !state;
		if(craftButton)
			craftButton.interactable = !state;
		if (disasembleButton)
			disasembleButton.interactable = !state;
	}

	/// <summary>
	/// Each subscription here is paired with a removal in OnDisable. The workbench events are
	/// reached through the type, so any workbench opening or closing reaches this panel.
	/// </summary>
	private void OnEnable()
	{
		EventManager.Instance.OnPropertiesPopupStateChanged += OnActionPopupStateChanged;
		EventManager.Instance.OnItemBacklight += cellHolder.ChangeItemBacklight;
		EventManager.Instance.OnHighlightWeaponItemForAmmo += HighlightWeaponForAmmo;

        Workbench.OnWorkbanchOpened.AddListener(OnWorkbenchOpened);
        Workbench.OnWorkbanchClosed.AddListener(OnWorkbenchClosed);

        if (craftButton)
            craftButton.onClick.AddListener(OnCreate);

        if(disasembleButton)
            disasembleButton.onClick.AddListener(OnDissasemble);
	}

	/// <summary>
	/// Picks the bag icons whose item is a WeaponItem with an Ammo equal to the given ammo; icons
	/// holding non-weapons are skipped.
	/// </summary>
	public List<IconItem> GetWeaponIcons(AmmoItem ammo)
	{
		return cellHolder.icons.FindAll((x) =>
			{
				WeaponItem weapon = x.Item as WeaponItem;
				return weapon != null && weapon.Ammo.Equals(ammo);
			});
	}
	
    /// <summary>
    /// Works only when the opened box is a Workbench; it hands the whole cellHolder to TryCreate
    /// with the Assembly recipe type.
    /// </summary>
    private void OnCreate()
    {
        Workbench workbench = Box as Workbench;
        if(workbench == null)
        {
            Debug.LogError("You only can create items on the workbanches");
            return;
        }

        workbench.TryCreate(cellHolder, Recipe.RecipeType.Assembly);
    }

    /// <summary>
    /// The buttons are shown and hidden through their own CanvasGroups, so each button needs one.
    /// Alpha 0 with raycasts off leaves them in place but invisible and unclickable.
    /// </summary>
    private void OnWorkbenchOpened()
    {
        if(craftButton)
        {
            CanvasGroup cg = craftButton.GetComponent<CanvasGroup>();
            cg.interactable = true;
            cg.alpha = 1;
            cg.blocksRaycasts = true;
        }

        if(disasembleButton)
        {
            CanvasGroup cg = disasembleButton.GetComponent<CanvasGroup>();
            cg.interactable = true;
            cg.alpha = 1;
            cg.blocksRaycasts = true;
        }
    }

    private void OnWorkbenchClosed()
    {
        if(craftButton)
        {
            CanvasGroup cg = craftButton.GetComponent<CanvasGroup>();
            cg.interactable = false;
            cg.alpha = 0;
            cg.blocksRaycasts = false;
        }

        if(disasembleButton)
        {
            CanvasGroup cg = disasembleButton.GetComponent<CanvasGroup>();
            cg.interactable = false;
            cg.alpha = 0;
            cg.blocksRaycasts = false;
        }
    }

    private void OnDisable()
    {
        EventManager.Instance.OnPropertiesPopupStateChanged -= OnActionPopupStateChanged;
        EventManager.Instance.OnItemBacklight -= cellHolder.ChangeItemBacklight;
        EventManager.Instance.OnHighlightWeaponItemForAmmo -= HighlightWeaponForAmmo;

        Workbench.OnWorkbanchOpened.RemoveListener(OnWorkbenchOpened);
        Workbench.OnWorkbanchClosed.RemoveListener(OnWorkbenchClosed);

        if (craftButton)
            craftButton.onClick.RemoveListener(OnCreate);

        if (disasembleButton)
            disasembleButton.onClick.RemoveListener(OnDissasemble);
    }

	/// <summary>
	/// For each matching weapon in the bag this broadcasts ItemBacklight, which reaches
	/// cellHolder.ChangeItemBacklight through the subscription made in OnEnable.
	/// </summary>
	private void HighlightWeaponForAmmo(BaseItem ammo, bool state)
	{
		List<IconItem> icons = GetWeaponIcons(ammo as AmmoItem);  
		
		for (int i = 0; i < icons.Count; i++)
			{
				IconItem icon = icons[i];
				EventManager.Instance.ItemBacklight(icon.Item, state);
			}
	}

    /// <summary>
    /// Same as OnCreate but with the Disassembly recipe type.
    /// </summary>
    public void OnDissasemble()
    {
        Workbench workbench = Box as Workbench;
        if (workbench == null)
        {
            Debug.LogError("You only can create items on the workbanches");
            return;
        }

        workbench.TryCreate(cellHolder, Recipe.RecipeType.Disassembly);
    }

	public void ChangeItemBacklight(IconItem item, bool enable)
	{
		cellHolder.ChangeItemBacklight(item, enable);
	}

	private void UpdateTextLabel()
	{
		// The localized string is the format pattern and TotalWeight its only argument.
		weight.text = string.Format((string) weightString, cellHolder.TotalWeight);
	}

	/// <summary>
	/// Every icon is moved with its full Count. The list is cleared only after the loop, so indices
	/// stay valid while the loop runs. The button then hides itself because the bag is empty.
	/// </summary>
	private void TakeAllButtonClick()
	{
		for (int i = 0; i < cellHolder.icons.Count; i++)
		{
			cellHolder.MoveIcon(cellHolder.icons[i], true);
			Inventory.Instance.AddIcon(cellHolder.icons[i], cellHolder.icons[i].Item.Count, true);
		}

		cellHolder.icons.Clear();
		AudioManager.Instance.PlaySound("onTakeAllClick");
		takeAll.gameObject.SetActive(false);
	}

	/// <summary>
	/// Opening freezes input and also opens the Inventory and Equpment panels, so items can be
	/// dragged between them.
	/// </summary>
	public void Open(Box box)
	{
		m_Box = box;
		
		if (m_Box.ItemsCount > 0)
		{

			if (!takeAll.gameObject.activeInHierarchy)
				takeAll.gameObject.SetActive(true);

			foreach (var item in m_Box.Items)
			{
				cellHolder.CreateItem(item, true);
			}

			// The box is cleared after the loop, not inside it, so the collection being enumerated
			// is not changed while it is read.
			m_Box.Clear();
		}
		else
		{
			takeAll.gameObject.SetActive(false);
		}
		
		EventManager.Instance.FreezeInput(true);
		
		Inventory.Instance.SetActive(true);
		Equpment.Instance.SetActive(true);

		// A vertical normalized position of 1 scrolls the list to the top.
		m_scrollRect.verticalNormalizedPosition = 1;

		if (photo != null)
		{
			Sprite sprite = box.GetPhoto;
			
			if (sprite != null)
			{
				photo.sprite = sprite;

				if (!photo.enabled)
					photo.enabled = true;
			}
			else if (photo.enabled)
			{
				photo.enabled = false;
			}

		}
		
		// The panel is made visible only after its contents and photo are ready.
		SetActive(true);
	}


	/// <summary>
	/// Partial stack: with a stack of 10 and count 3, the bag keeps 7, a copy of 3 gets a new icon
	/// in the Inventory, and the bag's weight is recalculated. A whole stack or a non-stackable
	/// item moves its existing icon instead.
	/// </summary>
	public void RemoveItemToInventory(IconItem icon, int count)
	{
		StackableItem item = icon.Item as StackableItem;
		
		if (item != null && icon.Item.Count != count)
		{
			item.Count -= count;
			item = item.Copy(count);
			
			cellHolder.RecalculateWeight();
			Inventory.Instance.CreateIcon(item, true);
		}
		else
		{
			cellHolder.MoveIcon(icon, true);
			
			cellHolder.icons.Remove(icon);
			Inventory.Instance.AddIcon(icon, count, true);
		}
		
		// Hides take-all once the last icon has left the bag.
		if(cellHolder.icons.Count == 0 && takeAll.gameObject.activeInHierarchy)
			takeAll.gameObject.SetActive(false);
	}

	/// <summary>
	/// Mirrors RemoveItemToInventory: giving 4 from an inventory stack of 10 leaves 6 in the
	/// Inventory, refreshes its weight and creates a new bag icon for the copy of 4.
	/// </summary>
	public void AddItemFromInventory(IconItem icon, int count)
	{
		StackableItem item = icon.Item as StackableItem;
		
		if (item != null && icon.Item.Count != count)
		{
			item.Count -= count;
			item = item.Copy(count);
			cellHolder.CreateItem(item, true);
			Inventory.Instance.UpdateWight();
			
			SendGetItem(item);
		}
		else
		{
			Inventory.Instance.MoveIcon(icon, true);
			cellHolder.AddIcon(icon, count, true);
			
			SendGetItem(icon.Item);
		}
		
		if(cellHolder.icons.Count > 0 && !takeAll.gameObject.activeInHierarchy)
			takeAll.gameObject.SetActive(true);
	}

	/// <summary>
	/// Hiding hands every remaining icon's item back to the Box, destroys the icons, closes the box
	/// and forgets it, so the next Open starts from an empty cellHolder.
	/// </summary>
	public void SetActive(bool enable)
	{
		view.alpha = enable ? 1 : 0;
		view.interactable = enable;
		view.blocksRaycasts = enable;

		
		if (!enable)
		{
			foreach (var icon in cellHolder.icons)
			{
				Box.AddItem(icon.Item);
			}
			
			cellHolder.DestroyItems();

			Box.Close();
			m_Box = null;
		}
		
	}

	/// <summary>
	/// The null check avoids invoking an event that has no subscribers.
	/// </summary>
	private void SendGetItem(BaseItem item)
	{
		if(OnGetItem != null)
			OnGetItem(item);
	}
}
