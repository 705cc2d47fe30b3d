// One exit of a node holding its transitions; the first satisfied transition leaves the node.
using System;

namespace GalteVel
{
	public class MultiTransitionsNodeExit : Group, IOnEnterHandler, IOnUpdateHandler, IOnExitHandler
	{
		public NodeExitBehaviour Parent
		{
			get
			{
				// Searched through the owner on every read, not cached.
				return Owner.Find<NodeExitBehaviour>(x => x.Contains(this, false));
			}
		}

		public override bool CanBeAdded(Type type)
		{
			// Accepts Transition and any subclass; everything else is refused.
			return type == typeof(Transition) || type.IsSubclassOf(typeof(Transition));
		}

		public virtual Transition GetSatisfiedTransition()
		{
			// List order is priority: the first satisfied transition wins even if later ones also
			// hold. Returns null when none is satisfied.
			for (int i = 0; i < objects.Count; i++)
			{
				Transition transition = objects[i] as Transition;
				if (transition != null && transition.IsSatisfied)
				{
					return transition;
				}
			}
			return null;
		}

		public virtual void OnEnter(Transition transition)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				// Entries that are not transitions are skipped here and in Update and OnExit.
				Transition exitTransition = objects[i] as Transition;
				if (exitTransition != null)
				{
					exitTransition.OnEnter(transition);
				}
			}
		}

		public virtual void Update()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				Transition exitTransition = objects[i] as Transition;
				if (exitTransition != null)
				{
					exitTransition.Update();
				}
			}
		}

		public virtual void OnExit(Transition transition)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				Transition exitTransition = objects[i] as Transition;
				if (exitTransition != null)
				{
					exitTransition.OnExit(transition);
				}
			}
		}
	}
}
