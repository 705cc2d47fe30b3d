/*
 * Condition that turns true once exitTime seconds have passed since entering. For example, entered
 * at 2.0 with 1.5 it holds from 3.5. With no variable set it is always true.
 */
using UnityEngine;
namespace GalteVel
{
	[MenuLocation("Time/Exit time")]
	public class ExitTime : Condition, IOnEnterHandler
	{
		private float enterTime;
		[SerializeField]
		private FloatVariable exitTime;

		public FloatVariable ExitTimeVariable
		{
			get
			{
				return exitTime;
			}
			set
			{
				exitTime = value;
			}
		}

		public override bool IsSatisfied
		{
			get
			{
				if (exitTime == null)
				{
					return true;
				}
				return Time.time - enterTime >= exitTime.FloatValue;
			}
		}
		
		public void OnEnter (Transition transition)
		{
			enterTime = Time.time;
		}
	}
}
