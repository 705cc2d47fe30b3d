/*
 * Satisfied when the Equal comparison holds, otherwise tries Greater; an unsupported pair is
 * logged by each of the two calls.
 */
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Comparing/Greater or equal")]
	public class GreaterOrEqual : ComparingCondition
	{
		public override bool IsSatisfied
		{
			get
			{
				return this.GetIsSatisfied(typeof(EqualMethodAttribute)) == ComparingResult.Satisfied || this.GetIsSatisfied(typeof(GreaterMethodAttribute)) == ComparingResult.Satisfied;
			}
		}
	}
}
