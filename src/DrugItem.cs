/*
 * Usable medicine stack whose HealPower is kept as a string. That string either holds the effect
 * directly or, when it starts with include:, names a script that ScriptName extracts. Rows are
 * written with the common columns plus @HealPower and @CurrentSlot, and EdibleItem builds on this
 * class.
 */
using Mono.Data.Sqlite;

public class DrugItem : UsedItem
{
	public DrugItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, string healpower, WearTypes wearType, WearState wearState ) : base( table,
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
		HealPower = healpower;
	}

	public DrugItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, string healpower, WearTypes wearType, WearState wearState, int slot )
			: this( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count, healpower, wearType, wearState )
	{
		// Replaces the -1 slot set by UsedItem once the chained constructor has run.
		currentSlot = slot;
	}

	/// <summary>
	/// Prefix that must appear at the very start of HealPower, trailing colon included.
	/// </summary>
	private static readonly string includeString = "include:";

	public string HealPower { get; private set; }

	/// <summary>
	/// Returns null when HealPower lacks the prefix; otherwise the rest of the string with
	/// surrounding whitespace trimmed, so include:  Heal  gives Heal.
	/// </summary>
	public string ScriptName {
		get {
			string str = HealPower;
			if ( !str.StartsWith( includeString ) ) {
				return null;
			}
			return str.Substring( includeString.Length ).Trim();
		}
	}

	public override string Values {
		get { return "(@Id, @Name, @Description, @Weight, @Price, @IconColumn, @IconRow, @IconPath, @PickUpPath, @Count, @HealPower, @WearType, @WearState, @CurrentSlot)"; }
	}

	public override SqliteParameter[] GetParameters()
	{
		// HealPower is bound as raw text, prefix included, so the include: form is saved as is.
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
				new SqliteParameter( "@HealPower" , HealPower ),
				new SqliteParameter( "@WearType" , (int)WearType),
				new SqliteParameter( "@WearState" , (int)wearState),
				new SqliteParameter( "@CurrentSlot" , currentSlot),
			};
	}

	#region IIncreasable implementation

	public override StackableItem Copy( int count )
	{
		DrugItem copy = (DrugItem)MemberwiseClone();
		copy.m_count = count;
		return copy;
	}

	#endregion


	#region BaseItem implementation

	/// <summary>
	/// MemberwiseClone keeps the runtime type, so this cast also works for EdibleItem and its
	/// subclasses, which inherit this method.
	/// </summary>
	public override BaseItem Copy()
	{
		return (DrugItem)MemberwiseClone();
	}

	#endregion
}
