// Holds a node's exits: passes enter, update and exit to them and picks the first satisfied transition.
using System;

namespace GalteVel
{
	public class NodeExitBehaviour : Group, IOnEnterHandler, IOnUpdateHandler, IOnExitHandler
	{
		public Node Parent
		{
			get
			{
				return Owner.Find<Node>(x => x.NodeExitBehaviour == this);
			}
		}

		/// <summary>
		/// Only MultiTransitionsNodeExit or its subclasses may be added here. The loops below still
		/// cast each entry with "as" and skip anything that is not such an exit.
		/// </summary>
		public override bool CanBeAdded(Type type)
		{
			return type == typeof(MultiTransitionsNodeExit) || type.IsSubclassOf(typeof(MultiTransitionsNodeExit));
		}

		/// <summary>
		/// Asks each exit in list order and returns the first non-null transition. An earlier exit
		/// therefore wins over a later one even when both have a satisfied transition. The result
		/// is null for an empty list or when no exit is satisfied.
		/// </summary>
		public virtual Transition GetSatisfiedTransition()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				MultiTransitionsNodeExit exit = objects[i] as MultiTransitionsNodeExit;
				if (exit == null)
				{
					continue;
				}
				Transition transition = exit.GetSatisfiedTransition();
				if (transition != null)
				{
					return transition;
				}
			}
			return null;
		}

		/// <summary>
		/// OnEnter, Update and OnExit each forward the call, with the same transition argument, to
		/// every exit in list order.
		/// </summary>
		public void OnEnter(Transition transition)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				MultiTransitionsNodeExit exit = objects[i] as MultiTransitionsNodeExit;
				if (exit != null)
				{
					exit.OnEnter(transition);
				}
			}
		}

		public void Update()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				MultiTransitionsNodeExit exit = objects[i] as MultiTransitionsNodeExit;
				if (exit != null)
				{
					exit.Update();
				}
			}
		}

		public void OnExit(Transition transition)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				MultiTransitionsNodeExit exit = objects[i] as MultiTransitionsNodeExit;
				if (exit != null)
				{
					exit.OnExit(transition);
				}
			}
		}
	}
}
