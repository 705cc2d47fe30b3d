/*
 * Math action that, on entering, runs the first variable's DivideMethodAttribute method.
 */
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Math/Divide")]	
	public class DivideAction : BinaryMathAction, IOnEnterHandler
	{
		public void OnEnter (Transition transition)
		{
			DoAction (typeof(DivideMethodAttribute));
		}
	}
}
