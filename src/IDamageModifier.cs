/// <summary>
/// Damage modifier tied to a WeaponType that maps initial damage to a new value.
/// </summary>
public interface IDamageModifier
{
	WeaponType Type{get;}

	float ModifyDamage(float initialDamage);
}
