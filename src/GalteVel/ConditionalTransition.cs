// A transition taken when all its conditions hold; its conditions see the node's enter, update and exit.
using System.Collections.Generic;
using UnityEngine;

namespace GalteVel
{
	public class ConditionalTransition : Transition
	{
		[SerializeField]
		private List<Condition> conditions = new List<Condition>();

		public bool ContainsCondition(Condition condition)
		{
			return conditions.Contains(condition);
		}

		public override bool IsSatisfied
		{
			get
			{
				// The base check comes first; when it fails, no condition is evaluated.
				if (!base.IsSatisfied)
				{
					return false;
				}
				for (int i = 0; i < conditions.Count; i++)
				{
					Condition condition = conditions[i];
					// Null entries are skipped and count as satisfied. An empty list leaves only
					// the base result.
					if (condition != null && !condition.IsSatisfied)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Only conditions implementing IOnEnterHandler receive the enter; all others are passed
		/// over. Update and OnExit below follow the same rule with their own interfaces.
		/// </summary>
		public override void OnEnter(Transition transition)
		{
			for (int i = 0; i < conditions.Count; i++)
			{
				IOnEnterHandler handler = conditions[i] as IOnEnterHandler;
				if (handler != null)
				{
					handler.OnEnter(transition);
				}
			}
		}

		public override void Update()
		{
			for (int i = 0; i < conditions.Count; i++)
			{
				IOnUpdateHandler handler = conditions[i] as IOnUpdateHandler;
				if (handler != null)
				{
					handler.Update();
				}
			}
		}

		public override void OnExit(Transition transition)
		{
			for (int i = 0; i < conditions.Count; i++)
			{
				IOnExitHandler handler = conditions[i] as IOnExitHandler;
				if (handler != null)
				{
					handler.OnExit(transition);
				}
			}
		}
	}
}
