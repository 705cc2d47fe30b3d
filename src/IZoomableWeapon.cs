/// <summary>
/// Weapon contract to toggle zoom and report the current zoom state.
/// </summary>
public interface IZoomableWeapon
{
	void Zoom (bool state);

	bool IsZoomed{get;}
}
