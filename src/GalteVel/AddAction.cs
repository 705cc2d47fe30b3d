/*
 * Math action that, on entering, runs the first variable's AddMethodAttribute method.
 */
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Math/Add")]	
	public class AddAction : BinaryMathAction, IOnEnterHandler
	{
		public void OnEnter (Transition transition)
		{
			DoAction (typeof(AddMethodAttribute));
		}
	}
}
