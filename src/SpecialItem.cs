// A worn gadget in the item database (detector, charger, ...): one per stack, with the prefab shown while worn and its features (SpecialItemInfo JSON).
using Mono.Data.Sqlite;
using UnityEngine;

public class SpecialItem : BaseItem
{
	public SpecialItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, string prefabPath, string infos, WearTypes wearType, WearState wearState ) : base( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, wearType, wearState ) {
		// Count is fixed at one: a gadget never stacks.
		m_count = 1;
		PrefabPath = prefabPath;
		// A null or empty string gives a new default SpecialItemInfo, so Infos is set after
		// construction and ToString can read it.
		Infos = string.IsNullOrEmpty( infos ) ? new SpecialItemInfo() : JsonUtility.FromJson<SpecialItemInfo>( infos );
	}

	/// <summary>
	/// The prefab put under the player's camera while the item is worn.
	/// </summary>
	public string PrefabPath { get; protected set; }

	public SpecialItemInfo Infos { get; protected set; }

	public override string ToString() {
		return base.ToString() + string.Format( "Prefab: {0}, Features: {1}",
												PrefabPath,
												Infos.features.Count );
	}

	public override string Values {
		// Fourteen names in column order, matching GetParameters one for one; adding a column
		// means changing both.
		get { return "(@Id, @Name, @Description, @Weight, @Price, @IconColumn, @IconRow, @IconPath, @PickUpPath, @Count, @PrefabPath, @Infos, @WearType, @WearState)"; }
	}

	public override SqliteParameter[] GetParameters() {
		// @Id is bound to null, so the row's id is not taken from Id; Infos is written back as
		// JSON, the form the constructor reads.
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
				new SqliteParameter( "@PrefabPath" , PrefabPath ),
				new SqliteParameter( "@Infos" , JsonUtility.ToJson( Infos ) ),
				new SqliteParameter( "@WearType" , (int)WearType),
				new SqliteParameter( "@WearState" , (int)wearState),
			};
	}

	#region BaseItem implementation

	public override BaseItem Copy() {
		// Infos goes through JSON and the constructor parses it again, so the copy gets its own
		// SpecialItemInfo instead of sharing the original's; Table and Id stay the same.
		return new SpecialItem( Table, Id, Name, Description, Weight, Price, IconSize, IconPath, PickUpPath, PrefabPath, JsonUtility.ToJson( Infos ), WearType, wearState );
	}

	#endregion
}
