/*
 * Base for transition conditions; Parent searches the owner for the ConditionalTransition listing
 * this condition.
 */
using UnityEngine;
using GalteVel;

namespace GalteVel
{
	public abstract class Condition : StateMachineObject
	{
		public ConditionalTransition Parent
		{
			get
			{
				return Owner.Find<ConditionalTransition>(x => x.ContainsCondition(this));
			}
		}
		public abstract bool IsSatisfied
		{
			get;
		}
	}
}
