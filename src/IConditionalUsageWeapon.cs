/// <summary>
/// Weapon contract reporting through CanBeUsed whether it may be used.
/// </summary>
public interface IConditionalUsageWeapon
{
	bool CanBeUsed();
}
