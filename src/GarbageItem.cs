/*
 * Stackable item with no extra stats and no slot, saved with only the common item columns; its
 * copy methods are shallow clones like those of the other stackable items.
 */
using Mono.Data.Sqlite;

public class GarbageItem : StackableItem
{
	public GarbageItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, WearTypes wearType, WearState wearState ) : base( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count, wearType, wearState ) { }

	public override string Values {
		// Twelve placeholders, matching the twelve parameters in GetParameters, with no
		// @CurrentSlot because this is not a UsedItem.
		get { return "(@Id, @Name, @Description, @Weight, @Price, @IconColumn, @IconRow, @IconPath, @PickUpPath, @Count, @WearType, @WearState)"; }
	}

	public override SqliteParameter[] GetParameters()
	{
		return new SqliteParameter[] {
				new SqliteParameter( "@Id" ,null),
				new SqliteParameter( "@Name" , Name ),
				new SqliteParameter( "@Description" , Description ),
				new SqliteParameter( "@Weight" , Weight ),
				new SqliteParameter( "@Price" , Price ),
				new SqliteParameter( "@IconColumn" , IconSize.column),
				new SqliteParameter( "@IconRow" ,  IconSize.row),
				new SqliteParameter( "@IconPath" , IconPath ),
				new SqliteParameter( "@PickUpPath" , PickUpPath ),
				new SqliteParameter( "@Count" , m_count ),
				new SqliteParameter( "@WearType" , (int)WearType),
				new SqliteParameter( "@WearState" , (int)wearState),
			};
	}

	#region IIncreasable implementation

	/// <summary>
	/// Clone with a replaced count; writing m_count directly skips OnUpdateCount, and the clone
	/// keeps the source's subscribers.
	/// </summary>
	public override StackableItem Copy( int count )
	{
		GarbageItem copy = (GarbageItem)MemberwiseClone();
		copy.m_count = count;
		return copy;
	}

	#endregion


	#region BaseItem implementation

	/// <summary>
	/// Full shallow clone, count included.
	/// </summary>
	public override BaseItem Copy()
	{
		return (GarbageItem)MemberwiseClone();
	}

	#endregion
}
