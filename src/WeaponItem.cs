// A weapon in the item database: one per stack, with its model prefab, stats, caliber, magazine size and the rounds loaded (its own AmmoItem row).
using System;
using Mono.Data.Sqlite;

public class WeaponItem : BaseItem
{
	public WeaponItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, string modelPath, CALIBER caliber, int ammoCount, float accuracy, float comfort, float damage, float fireRate, WearTypes wearType, WearState wearState, AmmoItem ammo ) : base( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, wearType, wearState ) {
		m_count = 1;
		currentSlot = -1;
		ModelPath = modelPath;
		Caliber = caliber;
		AmmoCount = ammoCount;
		Accuracy = accuracy;
		Comfort = comfort;
		Damage = damage;
		FireRate = fireRate;
		Ammo = ammo;
	}

	public WeaponItem( string table, int id, string name, string description, float weight, float price, ItemSize iconSize, string iconPath, string pickUpPath, string modelPath, CALIBER caliber, int ammoCount, float accuracy, float comfort, float damage, float fireRate, WearTypes wearType, WearState wearState, int slot, AmmoItem ammo )
			: this( table, id, name, description, weight, price, iconSize, iconPath, pickUpPath, modelPath, caliber, ammoCount, accuracy, comfort, damage, fireRate, wearType, wearState, ammo ) {
		currentSlot = slot;
	}

	/// <summary>
	/// Hand slot the weapon is worn in: 0 left, 1 right, -1 none.
	/// </summary>
	public int currentSlot;

	/// <summary>
	/// Called by Unload with the rounds taken out.
	/// </summary>
	public Action<AmmoItem> OnUnload;

	public string ModelPath { get; protected set; }

	public CALIBER Caliber { get; protected set; }

	/// <summary>
	/// Magazine capacity.
	/// </summary>
	public int AmmoCount { get; protected set; }

	public float Accuracy { get; protected set; }

	public float Comfort { get; protected set; }

	public float Damage { get; protected set; }

	public float FireRate { get; protected set; }

	/// <summary>
	/// The rounds loaded; Ammo.Count is how many.
	/// </summary>
	public AmmoItem Ammo { get; protected set; }

	/// <summary>
	/// Takes the loaded rounds out as a new AmmoItem and leaves the magazine empty.
	/// </summary>
	public AmmoItem Unload() {
		AmmoItem unloaded = (AmmoItem)Ammo.Copy( Ammo.Count );
		Ammo.Count = 0;
		if ( OnUnload != null ) {
			OnUnload( unloaded );
		}
		return unloaded;
	}

	public override string ToString() {
		return base.ToString() + string.Format( "Caliber: {0}, Ammo: {1}/{2}, Damage: {3}",
												Caliber,
												Ammo != null ? Ammo.Count : 0,
												AmmoCount,
												Damage );
	}

	/// <summary>
	/// The AmmoId value is added by the caller, after the loaded rounds' row is written.
	/// </summary>
	public override string Values {
		get { return "(@Id, @Name, @Description, @Weight, @Price, @IconColumn, @IconRow, @IconPath, @PickUpPath, @ModelPath, @AmmoId, @Caliber, @AmmoCount, @Accuracy, @Comfort, @Damage, @FireRate, @WearType, @WearState, @Count, @CurrentSlot)"; }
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
				new SqliteParameter( "@ModelPath" , ModelPath ),
				new SqliteParameter( "@Caliber" , (int)Caliber ),
				new SqliteParameter( "@AmmoCount" , AmmoCount ),
				new SqliteParameter( "@Accuracy" , Accuracy ),
				new SqliteParameter( "@Comfort" , Comfort ),
				new SqliteParameter( "@Damage" , Damage ),
				new SqliteParameter( "@FireRate" , FireRate ),
				new SqliteParameter( "@WearType" , (int)WearType),
				new SqliteParameter( "@WearState" , (int)wearState),
				new SqliteParameter( "@Count" , m_count ),
				new SqliteParameter( "@CurrentSlot" , currentSlot),
			};
	}

	#region BaseItem implementation

	public override BaseItem Copy() {
		return new WeaponItem( Table, Id, Name, Description, Weight, Price, IconSize, IconPath, PickUpPath, ModelPath, Caliber, AmmoCount, Accuracy, Comfort, Damage, FireRate, WearType, wearState, currentSlot, Ammo != null ? (AmmoItem)Ammo.Copy() : null );
	}

	#endregion
}
