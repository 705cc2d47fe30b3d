/*
 * Contract for objects reacting to a Flame hit with damage sensor data.
 */
using UnityEngine;

public interface IFlamable
{
	void OnFlameHit (Flame flame, Sensors.DamageSensorDataProvider dataProvider);
}
