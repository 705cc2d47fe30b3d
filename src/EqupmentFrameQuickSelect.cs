/*
 * Runs a quick-select equipment slot that shows one stackable item's sprite and count across
 * several images and counters, and lets the player use that item by pointer press or by a numbered
 * slot event. SetIcon fills the slot and subscribes to the item's count updates. UpdateFrame then
 * keeps the counters current and empties the slot once the count reaches zero. The slot also
 * empties when the same item instance is picked up from the drop bag or dropped from the
 * inventory. OnEmpty is raised on both of those emptying paths, but not by a direct RemoveIcon()
 * call. The Lock state blocks pointer use and the action menu, but not slot-event use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EqupmentFrameQuickSelect : EqupmentFrame {
	public enum STATE : int {
		None,
		Lock
	}

	[SerializeField] Image[] image;
	[SerializeField] Counter[] counter; 
	[SerializeField] EventTrigger useTrigger;
	[SerializeField] EventTrigger showActionsTrigger;
	/// <summary>
	/// Compared with the index passed by EventManager.OnUseSlot; only the frame whose value matches
	/// reacts.
	/// </summary>
	[SerializeField] int m_index = -1;
	STATE m_state;

	public System.Action OnEmpty;

	public STATE State {
		get { return m_state; }
		set { m_state = value;  }
	}

	void OnEnable() {
		// Each subscription here is undone in OnDisable, so a disabled frame ignores drops,
		// pickups and slot events.
		Singleton<DropBag>.Instance.OnGetItem += RemoveIcon;
		Inventory.OnDropItem += RemoveIcon;
		EventManager.Instance.OnUseSlot += UseItemByButton;
	}

	void OnDisable() {
		Singleton<DropBag>.Instance.OnGetItem -= RemoveIcon;
		Inventory.OnDropItem -= RemoveIcon;
		EventManager.Instance.OnUseSlot -= UseItemByButton;
	}

	void Start() {
		// Both triggers get PointerDown entries at runtime, so use and the action menu respond on
		// press rather than release.
		var entry = new EventTrigger.TriggerEvent();
		entry.AddListener(UseItemByClick);
		var trigger = new EventTrigger.Entry {
			eventID = EventTriggerType.PointerDown,
			callback = entry
		};
		useTrigger.triggers.Add(trigger);

		entry = new EventTrigger.TriggerEvent();
		entry.AddListener(ShowAction);
		trigger = new EventTrigger.Entry {
			eventID = EventTriggerType.PointerDown,
			callback = entry
		};
		showActionsTrigger.triggers.Add(trigger);

		// The frame starts empty, and counter backgrounds stay hidden until SetText first runs.
		SetActive(false);
		foreach (var item in counter)
			item.HideBackground();
	}

	void RemoveIcon(BaseItem item) {
		// ReferenceEquals matches only this exact item instance, so an equal item elsewhere does
		// not clear the slot.
		if (IconItem && ReferenceEquals(IconItem.Item,item)) {
			RemoveIcon();
			if (OnEmpty != null) OnEmpty();
		}
		
	}

	/// <summary>
	/// Precondition: item.Item must be a StackableItem, because the cast further down would
	/// otherwise throw.
	/// </summary>
	public override void SetIcon(IconItem item) {
		IconItem = item;
		SetActive(true);
		string str_count = item.Item.Count.ToString();
		for (int i = 0; i < image.Length; i++)
			image[i].sprite = item.Image.sprite;
		for (int i = 0; i < counter.Length; i++)
			counter[i].SetText(str_count);
		((StackableItem)item.Item).OnUpdateCount += UpdateFrame;
		Full = true;
	}

	/// <summary>
	/// Unsubscribes from the current item before dropping the reference, and does not raise
	/// OnEmpty.
	/// </summary>
	public override void RemoveIcon() {
		SetActive(false);
		((StackableItem)IconItem.Item).OnUpdateCount -= UpdateFrame;
		IconItem = null;
		Full = false;
	}

	/// <summary>
	/// For a count of, say, 4, every counter shows "4". A count of 0 or below clears the slot
	/// exactly as RemoveIcon does, then raises OnEmpty.
	/// </summary>
	void UpdateFrame(int count) {
		if (count > 0) {
			string str_count = count.ToString();
			for (int i = 0; i < counter.Length; i++)
				counter[i].SetText(str_count);
		} else {
			SetActive(false);
			((StackableItem)IconItem.Item).OnUpdateCount -= UpdateFrame;
			IconItem = null;
			Full = false;
			if (OnEmpty != null)
				OnEmpty();
		}
	}

	/// <summary>
	/// The XOR test writes enabled only where it differs from the target. Disabling a counter also
	/// hides its background through Counter.Enabled.
	/// </summary>
	void SetActive(bool enable) {
		for (int i = 0; i < image.Length; i++)
			if (image[i].enabled ^ enable)
				image[i].enabled = enable;

		for (int i = 0; i < counter.Length; i++)
			if (counter[i].Enabled ^ enable)
				counter[i].Enabled = enable;
	}

	void UseItemByButton(int index) {
		// Ignores State, unlike UseItemByClick. Items that are not UsedItem are silently skipped.
		if (m_index == index && IconItem) {
			UsedItem usedItem = IconItem.Item as UsedItem;
			if (usedItem != null)
				usedItem.UseItem();
		}
	}

	void UseItemByClick(BaseEventData data) {
		if (State == STATE.Lock)
			return;
		if (IconItem) {
			UsedItem usedItem = IconItem.Item as UsedItem;
			if (usedItem != null)
				usedItem.UseItem();
		}
	}

	void ShowAction(BaseEventData data) {
		if (State == STATE.Lock)
			return;

		// May pass a null IconItem when the slot is empty.
		Singleton<UIManager>.Instance.OnItemInEqupmentFrameClick(IconItem);
	}

	[System.Serializable]
	class Counter {
		[SerializeField] Text text;
		[SerializeField] Image background;

		public bool Enabled {
			get { return text.enabled; }
			set {
				text.enabled = value;
				if (!value)
					HideBackground();
			}
		}


		public void HideBackground() {
				if (background != null && background.enabled)
					background.enabled = false;
			}

		public void SetText(string data) {
			if (background != null && !background.enabled)
				background.enabled = true;
			text.text = data;
		}
	}
}
