/// <summary>
/// Listener contract told the bullet count on each reload.
/// </summary>
public interface IReloadBulletsListener
{
	void OnReload(int count);
}
