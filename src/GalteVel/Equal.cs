/*
 * Condition satisfied when variableA's Equal-marked method reports true for variableB, or when
 * both are null.
 */
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Comparing/Equal")]
	public class Equal : ComparingCondition
	{
		public override bool IsSatisfied
		{
			get
			{
				return this.GetIsSatisfied(typeof(EqualMethodAttribute)) == ComparingResult.Satisfied;
			}
		}
	}
}
