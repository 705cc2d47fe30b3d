/*
 * Condition satisfied when variableA's Greater-marked method reports true for variableB; null
 * operands never satisfy it.
 */
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Comparing/Greater")]
	public class Greater : ComparingCondition
	{
		public override bool IsSatisfied
		{
			get
			{
				return this.GetIsSatisfied(typeof(GreaterMethodAttribute)) == ComparingResult.Satisfied;
			}
		}
	}
}
