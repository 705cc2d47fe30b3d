/*
 * Handler contract interacting with a Flame, given damage sensor data.
 */
using UnityEngine;

public interface IFlameInteractionHandler
{
	void Interact(Flame flame, Sensors.DamageSensorDataProvider dataProvider);
}
