/*
 * On entering, writes the selected variable to the Unity console.
 */
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Unity/Debug/Log")]	
	public class LogAction : Action, IOnEnterHandler
	{
		[SerializeField]
		private Variable valueToPrint;
	
		public void OnEnter (Transition transition)
		{
			Debug.Log(valueToPrint);
		}
	}
}
