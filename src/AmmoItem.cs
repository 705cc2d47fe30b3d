/*
 * Ammunition stack that adds a caliber to the shared stackable fields and is saved as one SQLite
 * row: Values lists the named placeholders and GetParameters supplies a value for each. Both copy
 * methods duplicate it by shallow clone, one keeping the count and one replacing it.
 */
using Mono.Data.Sqlite;


public class AmmoItem : StackableItem
{
	public AmmoItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, CALIBER caliber, WearTypes wearType, WearState wearState ) : base( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count, wearType, wearState )
	{
		Caliber = caliber;
	}

	/// <summary>
	/// Fixed at construction and stored as its integer enum value.
	/// </summary>
	public CALIBER Caliber { get; private set; }

	public override string Values {
		get { return "(@Id, @Name, @Description, @Weight, @Price, @IconColumn, @IconRow, @IconPath, @PickUpPath, @Count, @Caliber, @WearType, @WearState)"; }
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
				new SqliteParameter( "@Caliber" , (int)Caliber ),
				new SqliteParameter( "@Count" , m_count ),
				new SqliteParameter( "@WearType" , (int)WearType),
				new SqliteParameter( "@WearState" , (int)wearState),
			};
	}

	public override string ToString()
	{
		return base.ToString() + string.Format( "Caliber: {0}",
												Caliber.ToString() );
	}

	#region IIncreasable implementation

	/// <summary>
	/// Shallow clone with a new count, written to m_count so OnUpdateCount is not raised; the clone
	/// keeps the original's delegate subscribers.
	/// </summary>
	public override StackableItem Copy( int count )
	{
		AmmoItem copy = (AmmoItem)MemberwiseClone();
		copy.m_count = count;
		return copy;
	}

	#endregion


	#region BaseItem implementation

	public override BaseItem Copy()
	{
		return (AmmoItem)MemberwiseClone();
	}

	#endregion
}
