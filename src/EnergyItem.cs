/*
 * Usable stack item holding an energy amount, built like the other usable items: the constructor
 * chain sets the stat and optionally the slot, GetParameters binds one value per placeholder in
 * Values, and the copy methods return shallow clones.
 */
using Mono.Data.Sqlite;

public class EnergyItem : UsedItem
{
	public EnergyItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, float energy, WearTypes wearType, WearState wearState ) : base( table,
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
		// The only assignment of Energy; the private setter keeps it fixed afterward.
		Energy = energy;
	}

	public EnergyItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, float energy,WearTypes wearType, WearState wearState , int slot )
			: this( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count, energy, wearType, wearState )
	{
		// Assigned after the chained constructor, overriding UsedItem's -1 default.
		currentSlot = slot;
	}

	public float Energy { get; private set; }

	/// <summary>
	/// Each placeholder must match a parameter name in GetParameters exactly, including the @ sign.
	/// </summary>
	public override string Values {
		get { return "(@Id, @Name, @Description, @Weight, @Price, @IconColumn, @IconRow, @IconPath, @PickUpPath, @Count, @Energy, @WearType, @WearState, @CurrentSlot)"; }
	}

	public override SqliteParameter[] GetParameters()
	{
		// Energy is bound as a float; WearType and the wearState field are bound as their integer
		// values.
		return new SqliteParameter[] {
				new SqliteParameter( "@Id" , null),
				new SqliteParameter( "@Name" , Name ),
				new SqliteParameter( "@Description" , Description ),
				new SqliteParameter( "@Weight" , Weight ),
				new SqliteParameter( "@Price" , Price ),
				new SqliteParameter( "@IconColumn" , IconSize.column),
				new SqliteParameter( "@IconRow" ,  IconSize.row),
				new SqliteParameter( "@IconPath" , IconPath ),
				new SqliteParameter( "@PickUpPath" , PickUpPath ),
				new SqliteParameter( "@Count" , m_count ),
				new SqliteParameter( "@Energy" , Energy ),
				new SqliteParameter( "@WearType" , (int)WearType),
				new SqliteParameter( "@WearState" , (int)wearState),
				new SqliteParameter( "@CurrentSlot" , currentSlot),
			};
	}

	#region IIncreasable implementation

	/// <summary>
	/// The copy shares OnUpdateCount and OnUseItem with the source because MemberwiseClone copies
	/// delegate references; m_count is set without raising OnUpdateCount.
	/// </summary>
	public override StackableItem Copy( int count )
	{
		EnergyItem copy = (EnergyItem)MemberwiseClone();
		copy.m_count = count;
		return copy;
	}

	#endregion


	#region BaseItem implementation

	/// <summary>
	/// Same shallow clone as above, but keeping the source count.
	/// </summary>
	public override BaseItem Copy()
	{
		return (EnergyItem)MemberwiseClone();
	}

	#endregion
}
