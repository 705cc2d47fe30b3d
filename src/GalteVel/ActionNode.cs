// A node that runs its actions and its exits' conditions on enter, update and exit; it may leave once its continuous actions are ready.
namespace GalteVel
{
	public class ActionNode : Node, IOnEnterHandler, IOnUpdateHandler, IOnExitHandler
	{
		public bool IsReadyToExit
		{
			get
			{
				return NodeActionsBehaviour == null || NodeActionsBehaviour.IsReady;
			}
		}

		public void OnEnter(Transition transition)
		{
			if (NodeActionsBehaviour != null)
			{
				NodeActionsBehaviour.OnEnter(transition);
			}
			if (NodeExitBehaviour != null)
			{
				NodeExitBehaviour.OnEnter(transition);
			}
		}

		public void Update()
		{
			if (NodeActionsBehaviour != null)
			{
				NodeActionsBehaviour.Update();
			}
			if (NodeExitBehaviour != null)
			{
				NodeExitBehaviour.Update();
			}
		}

		public void OnExit(Transition transition)
		{
			if (NodeActionsBehaviour != null)
			{
				NodeActionsBehaviour.OnExit(transition);
			}
			if (NodeExitBehaviour != null)
			{
				NodeExitBehaviour.OnExit(transition);
			}
		}
	}
}
