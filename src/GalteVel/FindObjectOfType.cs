/*
 * Action registered under a menu path that adds no members of its own.
 */
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Unity/Objects/Find/Find object of type")]
	public class FindObjectOfType : Action
	{
		
	}
}
