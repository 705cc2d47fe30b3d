// Holds a node's actions and passes enter, update and exit to those that handle them.
using System;

namespace GalteVel
{
	public class NodeActionsBehaviour : Group, IOnEnterHandler, IOnUpdateHandler, IOnExitHandler
	{
		public Node Parent
		{
			get
			{
				// Found by searching the owner's nodes on each read.
				return Owner.Find<Node>(x => x.HasBehaviour(this));
			}
		}

		public bool IsReady
		{
			get
			{
				// Only continuous actions can hold the node back; other actions and an empty list
				// count as ready. ActionNode.IsReadyToExit reads this.
				for (int i = 0; i < objects.Count; i++)
				{
					IContinuousAction action = objects[i] as IContinuousAction;
					if (action != null && !action.IsReady)
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool ContanisAction(Action action)
		{
			return Contains(action, false);
		}

		public override bool CanBeAdded(Type type)
		{
			// Accepts any type implementing IAction, including its derived interfaces and
			// subclasses.
			return typeof(IAction).IsAssignableFrom(type);
		}

		public void OnEnter(Transition transition)
		{
			// Actions run in list order. Those not implementing the matching handler interface are
			// skipped here and in Update and OnExit.
			for (int i = 0; i < objects.Count; i++)
			{
				IOnEnterHandler handler = objects[i] as IOnEnterHandler;
				if (handler != null)
				{
					handler.OnEnter(transition);
				}
			}
		}

		public void Update()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				IOnUpdateHandler handler = objects[i] as IOnUpdateHandler;
				if (handler != null)
				{
					handler.Update();
				}
			}
		}

		public void OnExit(Transition transition)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				IOnExitHandler handler = objects[i] as IOnExitHandler;
				if (handler != null)
				{
					handler.OnExit(transition);
				}
			}
		}
	}
}
