/// <summary>
/// Weapon categories; Melee is the only value, at 0.
/// </summary>
public enum WeaponType
{
	Melee
}
