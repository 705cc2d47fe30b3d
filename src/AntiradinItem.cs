/*
 * Usable stack item carrying an anti-radiation amount, saved like the other item rows but with
 * @Antiradin and @CurrentSlot added. The second constructor sets the slot after the first one
 * runs, replacing the -1 default from UsedItem. Copies are shallow clones, so a stack split with
 * Copy(count) keeps the same slot and subscribers.
 */
using Mono.Data.Sqlite;

public class AntiradinItem : UsedItem
{
	public AntiradinItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, float antiRadin, WearTypes wearType, WearState wearState ) : base( table,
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
		AntiRadiation = antiRadin;
	}

	public float AntiRadiation { get; private set; }

	public AntiradinItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, float antiRadin, WearTypes wearType, WearState wearState, int slot )
			: this( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count, antiRadin, wearType, wearState )
	{
		// Runs after the chained constructor, so this value replaces the slot set in UsedItem.
		currentSlot = slot;
	}

	/// <summary>
	/// Returns a fixed name that does not depend on the table passed to the constructor.
	/// </summary>
	public string TableName {
		get { return "SavedAntiradinItem"; }
	}

	public override string Values {
		get { return "(@Id, @Name, @Description, @Weight, @Price, @IconColumn, @IconRow, @IconPath, @PickUpPath, @Count, @Antiradin, @WearType, @WearState, @CurrentSlot)"; }
	}

	/// <summary>
	/// Each of the fourteen placeholders in Values gets one parameter here, so adding a column
	/// means adding it to both.
	/// </summary>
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
				new SqliteParameter( "@Antiradin" , AntiRadiation ),
				new SqliteParameter( "@WearType" , (int)WearType),
				new SqliteParameter( "@WearState" , (int)wearState),
				new SqliteParameter( "@CurrentSlot" , currentSlot),
			};
	}

	#region IIncreasable implementation

	/// <summary>
	/// Sets m_count directly, so the copy's OnUpdateCount is not raised; OnUseItem and currentSlot
	/// carry over from the source.
	/// </summary>
	public override StackableItem Copy( int count )
	{
		AntiradinItem copy = (AntiradinItem)MemberwiseClone();
		copy.m_count = count;
		return copy;
	}

	#endregion


	#region BaseItem implementation

	public override BaseItem Copy()
	{
		return (AntiradinItem)MemberwiseClone();
	}

	#endregion
}
