/*
 * Math action that, on entering, runs the first variable's SubstractMethodAttribute method.
 */
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Math/Substract")]	
	public class SubstractAction : BinaryMathAction, IOnEnterHandler
	{
		public void OnEnter (Transition transition)
		{
			DoAction (typeof(SubstractMethodAttribute));
		}
	}
}
