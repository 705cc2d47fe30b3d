/*
 * True only when Equal yields NotSatisfied, so an unsupported type pair is false, while exactly
 * one null operand is true.
 */
using UnityEngine;
namespace GalteVel
{
	[MenuLocation("Comparing/Not equal")]
	public class NotEqual : ComparingCondition
	{
		public override bool IsSatisfied
		{
			get
			{
				return this.GetIsSatisfied(typeof(EqualMethodAttribute)) == ComparingResult.NotSatisfied;
			}
		}
	}
}
