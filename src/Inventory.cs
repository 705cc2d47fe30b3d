/*
 * Runs the single player inventory window, keeping the holder list m_holder in step with the icons
 * in cellHolder and broadcasting static add, drop, remove and load events. Start finishes the base
 * start, loads the full item catalogue from SQLite into the static AllItems, then builds icons a
 * frame later. Items worn by the player are handed on to Equpment. A level reload clears every
 * icon through RemoveIcons, and MakeRestart then rebuilds them from SQLite using Id. Visibility is
 * driven by the CanvasGroup, and canBeOpened can veto opening. Most changes end in
 * RecalculateWeight, whose callback refreshes the weight label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class Inventory : ItemHolder {
	[SerializeField] Text money;
	[SerializeField] Text weight;
	[SerializeField] ScrollRect m_ScrollRect;
	[SerializeField] CellHolder cellHolder;
	[SerializeField] Image photo;
	[SerializeField] Localization.LocalizedStringBundle bottomString;
	[SerializeField] Localization.LocalizedStringBundle moneyString;

	CanvasGroup view;

	static Inventory instance;
	/// <summary>
	/// True only when alpha is exactly 1, which SetActive(true) sets.
	/// </summary>
	public bool isActive { get { return view.alpha == 1; } }
	bool canBeOpened = true;

	/// <summary>
	/// Static, so it is shared by every instance; it stays null until LoadAllItems runs.
	/// </summary>
	static List<BaseItem> allItems = null;

	public static List<BaseItem> AllItems { get { return allItems; } }

	public static Inventory Instance {
		get { return instance; }
	}
	/// <summary>
	/// Current weight on whole items in inventory
	/// </summary>
	public float Weight {
		get {
			return cellHolder.TotalWeight;
		}
	}
	public bool HasItem(BaseItem item) {
		return m_holder.Contains(item);
	}

	void OnAmmoAmountChanged(int current, int previous) {
		cellHolder.RecalculateWeight();
	}

	void SendDropItem(BaseItem item) {
		if (OnDropItem != null)
			OnDropItem(item);
	}

	void SendRemoveItem(BaseItem item) {
		if (OnRemoveItem != null)
			OnRemoveItem(item);
	}

	void SendAddItem(BaseItem item) {
		if (OnAddItem != null)
			OnAddItem(item);
	}

	void SendItemLoaded(BaseItem item) {
		if (OnItemLoaded != null)
			OnItemLoaded(item);
	}

	#region Events
	public static event EventManager.ItemAction OnDropItem;
	public static event EventManager.ItemAction OnRemoveItem;
	public static event EventManager.ItemAction OnAddItem;
	public static event EventManager.ItemAction OnItemLoaded;
	#endregion

	#region Mono
	protected virtual void Awake() {
		// A later copy destroys its own GameObject and returns, so the first one stays Instance
		// and keeps its weight callback.
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		view = GetComponent<CanvasGroup>();
		// Routes every weight recalculation into UpdateWeight, so the label and EventManager
		// follow the grid.
		cellHolder.OnUpdateWeight = UpdateWeight;
	}

	protected override IEnumerator Start() {
		// Order matters: the base start runs first, then the catalogue loads, and icons are built
		// only when the holder is non-empty.
		yield return StartCoroutine(base.Start());
		yield return StartCoroutine(LoadAllItems());
		if (m_holder.Count > 0)
			StartCoroutine(LoadIcons());
	}

	IEnumerator LoadAllItems() {
		allItems = SQLite.Instance.GetAllItems(false);
		yield return null;
	}

	IEnumerator LoadIcons() {
		// Icons are created only after the current frame ends. Player-worn items get an icon that
		// Equpment.CreateItem then takes.
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < m_holder.Count; i++) {
			if (m_holder[i].wearState == WearState.Player)
				Singleton<Equpment>.Instance.CreateItem(LoadIcon(m_holder[i]));
			else
				LoadIcon(m_holder[i]);
		}
	}

	protected override void OnEnable() {
		base.OnEnable();
		EventManager.Instance.OnUseItem += RemoveEmptyIcon;
		EventManager.Instance.OnPickUpItem += CreatePickUpIcon;
		EventManager.Instance.OnHighlightWeaponItemForAmmo += HighlightWeaponForAmmo;
		EventManager.Instance.OnItemBacklight += cellHolder.ChangeItemBacklight;
		EventManager.Instance.OnLevelReloadStart += RemoveIcons;
		EventManager.Instance.OnLevelReloadEnd += MakeRestart;
		EventManager.Instance.OnAmmoChanged += OnAmmoAmountChanged;
		EventManager.Instance.OnInventoryAccessStateChanged += OnInventoryAccessStateChanged;

		Singleton<Equpment>.Instance.OnDropItem += OnEqupment_DropItem;
		Singleton<Equpment>.Instance.OnWearItem += RemoveIcon;
	}

	void OnInventoryAccessStateChanged(bool newState)
	{
		canBeOpened = newState;
	}

	void HighlightWeaponForAmmo(BaseItem ammo, bool state) {
		List<IconItem> list = GetWeaponIcons(ammo as AmmoItem);
		for (int i = 0; i < list.Count; i++) {
			IconItem icon = list[i];
			EventManager.Instance.ItemBacklight(icon.Item, state);
		}
	}

	protected override void OnDisable() {
		base.OnDisable();
		EventManager.Instance.OnUseItem -= RemoveEmptyIcon;
		EventManager.Instance.OnPickUpItem -= CreatePickUpIcon;
		EventManager.Instance.OnHighlightWeaponItemForAmmo -= HighlightWeaponForAmmo;
		EventManager.Instance.OnItemBacklight -= cellHolder.ChangeItemBacklight;
		EventManager.Instance.OnLevelReloadStart -= RemoveIcons;
		EventManager.Instance.OnLevelReloadEnd -= MakeRestart;
		EventManager.Instance.OnAmmoChanged -= OnAmmoAmountChanged;
		EventManager.Instance.OnInventoryAccessStateChanged -= OnInventoryAccessStateChanged;
		Singleton<Equpment>.Instance.OnDropItem -= OnEqupment_DropItem;
		Singleton<Equpment>.Instance.OnWearItem -= RemoveIcon;
	}

	void MakeRestart() {
		// Without an Id nothing reloads. Otherwise a null SQLite result becomes an empty list, and
		// icons are rebuilt in the same frame.
		if (Id == null)
			return;
		canBeOpened = true;
		List<BaseItem> list = SQLite.Instance.GetItems(Id.Id, false);
		if (list != null)
			m_holder = list;
		else
			m_holder = new List<BaseItem>();
		for (int i = 0; i < m_holder.Count; i++) {
			if (m_holder[i].wearState == WearState.Player)
				Singleton<Equpment>.Instance.CreateItem(LoadIcon(m_holder[i]));
			else
				LoadIcon(m_holder[i]);
		}
	}

	void RemoveIcons() {
		// Inventory items leave the grid with weight counted, and every other icon is removed from
		// Equpment. Each icon object is then destroyed before both lists are cleared, the weapon
		// index is rebuilt and the weight is recalculated.
		foreach (var icon in cellHolder.icons) {
			if (icon.Item.wearState == WearState.Inventory)
				cellHolder.MoveIcon(icon, true);
			else
				Singleton<Equpment>.Instance.RemoveItem(icon, null);
			Destroy(icon.gameObject);
		}
		cellHolder.icons.Clear();
		m_holder.Clear();
		Singleton<Player>.Instance.RebuildWeaponIndex();
		cellHolder.RecalculateWeight();
	}
	#endregion

	void OnEqupment_DropItem(IconItem icon) {
		// Drops the item from both lists without destroying the icon object.
		m_holder.Remove(icon.Item);
		cellHolder.icons.Remove(icon);
		cellHolder.RecalculateWeight();
	}

	public void RemoveItemFromInventory(BaseItem item)
	{
		// Matches by ==, so it looks for this item reference rather than an equal item. It logs an
		// error and does nothing when no icon holds it.
		IconItem iconItem = cellHolder.icons.Find(x => x.Item == item);
		if (iconItem == null)
		{
			Debug.LogError("Can't find icon for item");
			return;
		}

		Singleton<Equpment>.Instance.TakeOffItem(iconItem);
		// Count 0 with fullyRemove true means the item is reported through OnRemoveItem rather
		// than OnDropItem.
		DropItem(iconItem, 0, true);
	}

	void RemoveIcon(IconItem icon)
	{
		// Only worn items without the QuickSelect flag leave the grid; quick-select items keep
		// their cell.
		if ((icon.Item.WearType & WearTypes.QuickSelect) != WearTypes.QuickSelect) {
			cellHolder.MoveIcon(icon, false);
		}
	}

	void UpdateWeight() {
		EventManager.Instance.UpdatePlayerItemsWeight(cellHolder.TotalWeight);
		// bottomString acts as the format pattern, filled with the current total and
		// Config.maxWeight.
		weight.text = string.Format(bottomString, cellHolder.TotalWeight, Config.maxWeight);
	}

	void RemoveEmptyIcon(IconItem icon) {
		cellHolder.RecalculateWeight();
		// Weight is recalculated first, and an icon at Count 0 or below is then removed from the
		// holder and the grid.
		if (icon.Item.Count <= 0) {
			MoveIcon(icon, false);
		}
	}

	public void RemoveAllEmptyIcons() {
		// Walks backwards because RemoveEmptyIcon can remove the current entry from
		// cellHolder.icons, which would make a forward loop skip the next one.
		for (int i = cellHolder.icons.Count - 1; i >= 0; i--) {
			RemoveEmptyIcon(cellHolder.icons[i]);
		}
	}

	public void ChangeItemBacklight(IconItem item, bool enable) {
		cellHolder.ChangeItemBacklight(item, enable);
	}

	void CreatePickUpIcon(BaseItem item) {
		CreateIcon(item);
	}

	public void SetActive(bool enable) {
		// Opening is refused while access is off, but closing always goes through.
		if (enable && !canBeOpened) 
		{
			return;
		}
		view.alpha = enable ? 1 : 0;
		view.interactable = enable;
		view.blocksRaycasts = enable;
		if (enable) {
			ShowPlayerPhoto();
			money.text = string.Format(moneyString, Singleton<Player>.Instance.Money);
			cellHolder.RecalculateWeight();
			cellHolder.UpdateItemsPosition();
			// A value of 1 scrolls the list back to the top on every open.
			m_ScrollRect.verticalNormalizedPosition = 1;
		}
	}

	void ShowPlayerPhoto() {
		if (photo != null) {
			Sprite sprite = Singleton<Player>.Instance.GetPhoto;
			if (sprite != null) {
				photo.sprite = sprite;
				if (!photo.enabled)
					photo.enabled = true;
			} else {
				if (photo.enabled)
					photo.enabled = false;
			}
		}
	}

	public void CreateIcon(BaseItem item, bool countWeight = true) {
		// A stackable item is added to m_holder only when no Equals-equal item is already there,
		// while any other item is always added. The grid is asked to create the item in both
		// cases.
		if (item as StackableItem != null) {
			var existing = m_holder.Find(i => i != null && i.Equals(item));
			if (existing == null)
				m_holder.Add(item);
		} else {
			m_holder.Add(item);
		}

		cellHolder.CreateItem(item, countWeight);
		SendAddItem(item);
	}

	/// <summary>
	/// Leaves m_holder untouched, since loaded items are already in it, and raises OnItemLoaded
	/// instead of OnAddItem.
	/// </summary>
	IconItem LoadIcon(BaseItem item) {
		IconItem creation = cellHolder.CreateItem(item, true);
		SendItemLoaded(item);
		return creation;
	}

	public void AddIcon(IconItem icon, int count, bool countWeight) {
		if (icon.Item as StackableItem != null) {
			var existing = m_holder.Find(i => i != null && i.Equals(icon.Item));
			if (existing == null) {
				m_holder.Add(icon.Item);
			}
		} else {
			m_holder.Add(icon.Item);
		}
		// The event carries the item returned by cellHolder.AddIcon, not necessarily icon.Item.
		var item = cellHolder.AddIcon(icon, count, countWeight);
		SendAddItem(item);
	}

	public void UpdateIconPosition(IconItem icon) {
		cellHolder.SetItemPosition(icon);
	}

	public void MoveIcon(IconItem icon, bool countWeight) {
		m_holder.Remove(icon.Item);
		cellHolder.MoveIcon(icon, countWeight);
		cellHolder.icons.Remove(icon);
	}

	/// <summary>
	/// Example with a stack of 10: dropping 10 removes and destroys the icon and sends the original
	/// item, while dropping 3 leaves 7 on the icon and sends a new 3-count copy. Non-stackable
	/// items are always removed whole. fullyRemove chooses OnRemoveItem over OnDropItem.
	/// </summary>
	public void DropItem(IconItem icon, int count, bool fullyRemove = false) {
		if (!(icon.Item is StackableItem) || icon.Item.Count == count)
			m_holder.Remove(icon.Item);
		StackableItem stackableItem = icon.Item as StackableItem;
		if (stackableItem != null) {
			if (stackableItem.Count == count) {
				cellHolder.MoveIcon(icon, true);
				cellHolder.icons.Remove(icon);
				if (!fullyRemove)
					SendDropItem(icon.Item);
				else
					SendRemoveItem(icon.Item);
				Destroy(icon.gameObject);
			} else {
				stackableItem.Count -= count;
				cellHolder.RecalculateWeight();
				stackableItem = stackableItem.Copy(count);

				if (!fullyRemove)
					SendDropItem(stackableItem);
				else
					SendRemoveItem(icon.Item);
			}
		} else {
			cellHolder.MoveIcon(icon, true);
			cellHolder.icons.Remove(icon);
			if (!fullyRemove)
				SendDropItem(icon.Item);
			else
				SendRemoveItem(icon.Item);
			Destroy(icon.gameObject);
		}
	}

	public void UpdateWight() {
		cellHolder.RecalculateWeight();
	}

	public int GetAmmoCount(WeaponItem weapon) {
		// Matches ammo by Equals and returns 0 when the inventory holds none of it.
		IconItem icon = cellHolder.icons.Find(x => x.Item.Equals(weapon.Ammo));
		if (icon != null) {
			return icon.Item.Count;
		}

		return 0;
	}

	public List<IconItem> GetWeaponIcons(AmmoItem ammo) {
		// Returns every weapon icon whose Ammo equals the given ammo. HighlightWeaponForAmmo
		// backlights each of them.
		return cellHolder.icons.FindAll(x => (x.Item as WeaponItem) != null && ((WeaponItem)x.Item).Ammo.Equals(ammo));
	}

	public IconItem GetAmmoIcon(WeaponItem weapon) {
		return cellHolder.icons.Find(x => x.Item.Equals(weapon.Ammo));
	}

	public void DestroyEmptyAmmo(IconItem ammoIcon) {
		// A null icon is ignored.
		if (ammoIcon != null) {
			m_holder.Remove(ammoIcon.Item);
			cellHolder.icons.Remove(ammoIcon);
			Destroy(ammoIcon.gameObject);
		}
	}

	public List<IconItem> GetIcons() {
		// The copy is taken before clearing, so the caller receives the icons while both lists are
		// left empty.
		var copy = new List<IconItem>(cellHolder.icons);
		cellHolder.Clear();
		m_holder.Clear();
		return copy;
	}

	public void AddIcons(List<IconItem> icons, System.Action<IconItem> onStack = null) {
		List<IconItem> stacked = new List<IconItem>();
		foreach (var icon in icons) {
			// An existing stackable icon with the same PrefabName absorbs the incoming count. The
			// incoming icon is not added, and it is passed to onStack once the loop finishes.
			var find = cellHolder.icons.Find(x => x.Item is StackableItem && x.Item.PrefabName == icon.Item.PrefabName);
			if (find != null) {
				find.Item.Count += icon.Item.Count;
				stacked.Add(icon);
			} else {
				cellHolder.icons.Add(icon);
				m_holder.Add(icon.Item);
				// Player-worn items without QuickSelect are recorded in both lists but get no grid
				// position.
				if (icon.Item.wearState == WearState.Player && (icon.Item.WearType & WearTypes.QuickSelect) != WearTypes.QuickSelect)
					continue;
				if (icon.Item.wearState == WearState.Player) {
					cellHolder.SetItemPosition(icon);
					icon.Item.wearState = WearState.Player;
				} else {
					cellHolder.SetItemPosition(icon);
				}
			}
		}
		if (onStack != null) {
			for (int i = 0; i < stacked.Count; i++)
				onStack(stacked[i]);
		}

		cellHolder.RecalculateWeight();
	}
}
