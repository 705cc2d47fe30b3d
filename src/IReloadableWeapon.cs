/// <summary>
/// Weapon contract pairing a Reload action with a CanReload check.
/// </summary>
public interface IReloadableWeapon
{
	void Reload();

	bool CanReload();
}
