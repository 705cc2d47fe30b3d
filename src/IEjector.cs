/*
 * Contract for an object performing a single parameterless Eject action.
 */
using UnityEngine;

public interface IEjector
{
	void Eject();
}
