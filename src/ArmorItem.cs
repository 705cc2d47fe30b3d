/*
 * Armor item that is not a stack: the constructor fixes the count at 1 and stores a protection
 * strength and an optional feature list. For saving, GetParameters serializes the features to JSON
 * with Newtonsoft.Json, and Copy rebuilds the item through the constructor instead of cloning it.
 */
using System.Collections.Generic;
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using UnityEngine;

public class ArmorItem : BaseItem
{
	public ArmorItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, int strength, WearTypes wearType, WearState wearState, params ArmorFeature[] features ) : base( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, wearType, wearState ) {
		m_count = 1;
		Strength = strength;
		// With no features passed, Features stays null; it is then saved as the JSON text null and
		// Copy passes null back in.
		if ( features != null && features.Length > 0 ) {
			Features = new List<ArmorFeature>( features );
		}
	}

	public int Strength { get; protected set; }

	public List<ArmorFeature> Features { get; protected set; }

	public override string ToString() {
		// Labels the strength as protection and prints both the worn state and the allowed wear
		// type.
		return base.ToString() + string.Format( "Protection:{0}, WearOn:{1}, CanWearOn:{2}",
												Strength,
												wearState,
												WearType );
	}

	public override string Values {
		get { return "(@Id, @Name, @Description, @Weight, @Price, @IconColumn, @IconRow, @IconPath, @PickUpPath, @Count, @Strength, @Features, @WearType, @WearState)"; }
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
				new SqliteParameter( "@Strength" , Strength ),
				new SqliteParameter( "@Features", JsonConvert.SerializeObject( Features ) ),
				new SqliteParameter( "@WearType" , (int)WearType),
				new SqliteParameter( "@WearState" , (int)wearState),
			};
	}

	#region BaseItem implementation

	public override BaseItem Copy() {
		// Going through the constructor gives the copy its own Features list, though the
		// ArmorFeature objects inside are shared, and resets the count to 1.
		return new ArmorItem( Table, Id, Name, Description, Weight, Price, IconSize, IconPath, PickUpPath, Strength, WearType, wearState, Features != null ? Features.ToArray() : null );
	}

	#endregion
}
