/*
 * Contract for objects initialised with a single GameObject argument passed in.
 */
using UnityEngine;

public interface IInitializable
{
	void Init(GameObject original);
}
