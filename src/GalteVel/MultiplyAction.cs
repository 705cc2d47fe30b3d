/*
 * Math action that, on entering, runs the first variable's MultiplyMethodAttribute method.
 */
using System;
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Math/Multiply")]	
	public class MultiplyAction : BinaryMathAction, IOnEnterHandler
	{
		public void OnEnter (Transition transition)
		{
			DoAction (typeof(MultiplyMethodAttribute));
		}
	}
}
