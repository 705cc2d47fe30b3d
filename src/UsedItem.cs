/*
 * Stackable item that can be consumed one unit at a time and can occupy a slot, with -1 as the
 * default slot.
 */
using System;

public abstract class UsedItem : StackableItem
{
	public UsedItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, WearTypes wearType, WearState wearState, int slot = -1 ) : base( table,
																																																							id,
																																																							name,
																																																							description,
																																																							weight,
																																																							price,
																																																							iconSize,
																																																							iconPath,
																																																							pickUpPath,
																																																							count,
																																																							wearType,
																																																							wearState )
	{
		currentSlot = slot;
	}

	public Action OnUseItem;

	public int currentSlot;

	public void UseItem()
	{
		// Goes through the Count setter, so OnUpdateCount fires with the lowered count before
		// OnUseItem runs.
		Count--;
		if ( OnUseItem != null ) {
			OnUseItem();
		}
	}
}
