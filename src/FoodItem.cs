/*
 * Three edible item classes. EdibleItem extends DrugItem with a calorie value and its own row
 * layout, while AquaItem and FoodItem add only constructors on top of it, so both save with the
 * same columns. None of them overrides Copy, so copies come from DrugItem's shallow clone, which
 * keeps the runtime type and the calorie value.
 */
using Mono.Data.Sqlite;

public class AquaItem : EdibleItem
{
	/// <summary>
	/// Takes healpower and calories before the wear values and reorders them for EdibleItem, whose
	/// constructor expects the wear values first.
	/// </summary>
	public AquaItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, string healpower, float calories, WearTypes wearType, WearState wearState ) : base( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count, wearType, wearState, healpower, calories ) {
	}

	public AquaItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, string healpower, float calories, WearTypes wearType, WearState wearState, int slot ) : this( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count, healpower, calories, wearType, wearState ) {
		// Set after chaining, replacing the -1 slot default from UsedItem.
		currentSlot = slot;
	}
}

public class EdibleItem : DrugItem
{
	public EdibleItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, WearTypes wearType, WearState wearState, string healpower, float calories ) : base( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count, healpower, wearType, wearState ) {
		// HealPower is handled by DrugItem; only calories are stored here.
		Calories = calories;
	}

	public float Calories { get; private set; }

	public override string ToString() {
		// Appends heal power and calories directly after the base text.
		return base.ToString() + string.Format( "Healpower: {0}, Calories: {1}",
											   HealPower, Calories );
	}

	public override string Values {
		// Fifteen placeholders: the DrugItem set with @Calories placed after @HealPower.
		get { return "(@Id, @Name, @Description, @Weight, @Price, @IconColumn, @IconRow, @IconPath, @PickUpPath, @Count, @HealPower, @Calories, @WearType, @WearState, @CurrentSlot)"; }
	}

	public override SqliteParameter[] GetParameters() {
		// Rebuilt in full rather than extending DrugItem's array, so any new DrugItem parameter
		// has to be added here too.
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
				new SqliteParameter( "@Calories" , Calories ),
				new SqliteParameter( "@WearType" , (int)WearType),
				new SqliteParameter( "@WearState" , (int)wearState),
				new SqliteParameter( "@CurrentSlot" , currentSlot),
			};
	}
}

public class FoodItem : EdibleItem
{
	/// <summary>
	/// Same argument order as AquaItem; the body is empty because EdibleItem stores everything.
	/// </summary>
	public FoodItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, string healpower, float calories, WearTypes wearType, WearState wearState ) : base( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count, wearType, wearState, healpower, calories )
	{
	}

	public FoodItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int count, string healpower, float calories, WearTypes wearType, WearState wearState, int slot ) : this( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, count, healpower, calories, wearType, wearState )
	{
		// Overrides the slot default after the chained constructor runs.
		currentSlot = slot;
	}
}
