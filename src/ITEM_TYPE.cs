/// <summary>
/// Twelve item categories numbered 0 to 11, starting with None.
/// </summary>
public enum ITEM_TYPE
{
	None,
	Weapon,
	Ammo,
	Armor,
	Food,
	Water,
	Antiradin,
	Energy,
	Garbage,
	Battery,
	MedicalKit,
	Special
}
