using UnityEngine;

/// <summary>
/// Internal contract to drop bullets after a given float delay.
/// </summary>
internal interface IOnDropBulletsHandler
{
	void DropBullets (float delay); 
}
