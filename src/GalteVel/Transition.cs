// A way out of a node's exit to another node's entry (Target.Parent.Parent is that node).
using UnityEngine;

namespace GalteVel
{
	public class Transition : StateMachineObject, IConditionalTransition
	{
		[SerializeField]
		private NodeEnter target;

		public NodeEnter Target
		{
			get
			{
				return target;
			}
		}

		public MultiTransitionsNodeExit Exit
		{
			get
			{
				return Owner.Find<MultiTransitionsNodeExit>(x => x.Contains(this, false));
			}
		}

		public virtual bool IsSatisfied
		{
			get
			{
				return target != null;
			}
		}

		public virtual void OnEnter(Transition transition)
		{
		}

		public virtual void Update()
		{
		}

		public virtual void OnExit(Transition transition)
		{
		}
	}
}
