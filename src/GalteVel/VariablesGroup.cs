/*
 * Group that also accepts any Variable subclass besides the base group rules.
 */
using System;
using UnityEngine;
namespace GalteVel
{
	[MenuLocation("Variables group")]
	public class VariablesGroup : Group
	{
		public override bool CanBeAdded (Type type)
		{
			return base.CanBeAdded(type) || type.IsSubclassOf (typeof(Variable));
		}
	}
}
