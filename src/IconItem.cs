/*
 * Inventory icon bound to one BaseItem. Initialize hooks the item's callbacks so a stackable
 * item's count keeps the label current. Using a used-type item reports it through EventManager and
 * destroys the icon once the count reaches zero. Clicks go to UIManager.OnItemClick.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class IconItem : MonoBehaviour, IPointerClickHandler {

	[SerializeField] private Text count;

	public BaseItem Item { get; private set; }
	public string Count
	{
		get {
			return count.text;
		}
	}
	/// <summary>
	/// Fetches and caches the Image on first access, so the property works even before Start runs.
	/// </summary>
	public Image Image {
		get {
			if (m_image != null)
				return m_image;

			m_image = GetComponent<Image> ();
			return m_image;
		}
		private set {
			m_image = value;
		}
	}


	[HideInInspector] public ItemSize position = ItemSize.Zero;
	private Image m_image;

	protected virtual void Start () {
		m_image = GetComponent<Image>();
	}

	private void SendUsedItem()
	{
		EventManager.Instance.UseItem(this);
	}
	
	public void Initialize(BaseItem item)
	{
		Item = item;
		var stackableItem = item as StackableItem;
		if(stackableItem != null)
		{
			// Plain assignment replaces any earlier handler, so only the icon initialized last
			// receives count updates for this item.
			stackableItem.OnUpdateCount = UpdateTextLabel;
			UpdateTextLabel(stackableItem.Count);
		}
		var used = item as UsedItem;
		if(used != null)
			used.OnUseItem = UseUsedItem;
	}

	private void UseUsedItem()
	{
		SendUsedItem();
		// The count is checked after the use event is sent, so listeners still see this icon
		// before it is destroyed.
		if(Item.Count == 0)
			Destroy(this.gameObject);
	}

	private void UpdateTextLabel(int itemCount)
	{
		// A count of 0 or below shows an empty label; for example 3 shows "3".
		if(itemCount > 0)
		{
			if(count != null)
				count.text = itemCount.ToString();
		}
		else if(count != null)
			count.text = string.Empty;
	}

	public void OnPointerClick (PointerEventData eventData) {
		Singleton<UIManager>.Instance.OnItemClick(this);
	}
}
