/*
 * Satisfied when the Equal comparison holds, otherwise tries Less; two null operands satisfy it
 * through Equal.
 */
using UnityEngine;
namespace GalteVel
{
	[MenuLocation("Comparing/Less or equal")]
	public class LessOrEqual : ComparingCondition
	{
		public override bool IsSatisfied
		{
			get
			{
				return this.GetIsSatisfied(typeof(EqualMethodAttribute)) == ComparingResult.Satisfied || this.GetIsSatisfied(typeof(LessMethodAttribute)) == ComparingResult.Satisfied;
			}
		}
	}
}
