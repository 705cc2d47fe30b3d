/*
 * Condition satisfied when variableA's Less-marked method reports true for variableB.
 */
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Comparing/Less")]
	public class Less : ComparingCondition
	{
		public override bool IsSatisfied
		{
			get
			{
				return this.GetIsSatisfied(typeof(LessMethodAttribute)) == ComparingResult.Satisfied;
			}
		}
	}
}
