/*
 * Holds one equipment slot: the wear types it accepts, the icon it shows, and a Full flag that
 * SetIcon and RemoveIcon switch.
 */
using UnityEngine;
using UnityEngine.UI;


public class EqupmentFrame : MonoBehaviour
{
	[SerializeField] protected WearTypes wearType;

	public bool Full { get; protected set; }

	public WearTypes WearType
	{
		get { return wearType; }
	}
	
	public IconItem IconItem { get; protected set; }

	public virtual void SetIcon(IconItem item)
	{
		this.IconItem = item;
		Full = true;
	}

	/// <summary>
	/// Hands removal to Equpment. The callback runs when removal finishes, which is later for
	/// weapons, and sends the icon to the shop while it is open, otherwise back to its place in the
	/// Inventory.
	/// </summary>
	public void RemoveItem()
	{
		if (!Full) return;

		IconItem itemToRemove = this.IconItem;

		Equpment.Instance.RemoveItem(itemToRemove,
			() =>
			{
				if (UIManager.Instance.ShopActive)
				{
					UIManager.Instance.AddForSale(itemToRemove);
				}
				else
				{
					Inventory.Instance.UpdateIconPosition(itemToRemove);
				}
			});
	}

	public virtual void RemoveIcon()
	{
		this.IconItem = null;
		Full = false;
	}
}
