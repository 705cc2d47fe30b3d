/*
 * Usable stack item with a float capacity, saved as one row with the common item columns plus
 * @Capacity and @CurrentSlot. The slot overload chains to the main constructor and then sets
 * currentSlot; both copy methods are shallow clones.
 */
using Mono.Data.Sqlite;

public class BatteryItem : UsedItem
{
	public BatteryItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, float capacity, WearTypes wearType, WearState wearState ) : base( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count,  wearType, wearState ) {
		Capacity = capacity;
	}

	public float Capacity { get; private set; }

	public BatteryItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, float capacity, WearTypes wearType, WearState wearState, int slot ) : this( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count, capacity, wearType, wearState ) {
		// Set after chaining, so it replaces the -1 default UsedItem assigns.
		currentSlot = slot;
	}

	public override string Values {
		get { return "(@Id, @Name, @Description, @Weight, @Price, @IconColumn, @IconRow, @IconPath, @PickUpPath, @Count, @Capacity, @WearType, @WearState, @CurrentSlot)"; }
	}

	public override SqliteParameter[] GetParameters() {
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
				new SqliteParameter( "@Capacity" , Capacity ),
				new SqliteParameter( "@WearType" , (int)WearType),
				new SqliteParameter( "@WearState" , (int)wearState),
				new SqliteParameter( "@CurrentSlot" , currentSlot),
			};
	}

	#region IIncreasable implementation

	/// <summary>
	/// Returns a clone with the given count; m_count is written directly, so no count-change
	/// callback fires, and event subscribers are shared with the source.
	/// </summary>
	public override StackableItem Copy( int count )
	{
		BatteryItem copy = (BatteryItem)MemberwiseClone();
		copy.m_count = count;
		return copy;
	}

	#endregion


	#region BaseItem implementation

	public override BaseItem Copy()
	{
		return (BatteryItem)MemberwiseClone();
	}

	#endregion
}
