/*
 * Contract for objects taking positional damage and exposing damage and destroyed events.
 */
using UnityEngine;

public interface IDestroyable
{
	Decorations.OnDecorationDestroyed OnDestroyed { get ;}
	Decorations.OnDecorationDamageUnityEvent OnDamage { get ;}
	
	void GetDamage(float damage, Vector3 position, Sensors.DamageSensorDataProvider dataProvider);
}
