using UnityEngine;

/// <summary>
/// Internal contract to activate a bullet by index after a delay.
/// </summary>
internal interface IOnActivateBulletHandler
{
	void Activate(int index, float delay);
}
