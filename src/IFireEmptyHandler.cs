/*
 * Handler contract invoked through one parameterless OnEmptyFire method.
 */
using UnityEngine;

public interface IFireEmptyHandler
{	
	void OnEmptyFire();
}
