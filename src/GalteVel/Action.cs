/*
 * Finds which behaviour contains this action, then which node holds that behaviour, by searching
 * Owner.
 */
namespace GalteVel {
	public class Action : StateMachineObject, IAction {
		public NodeActionsBehaviour ParentActionsBehavior
		{
			get 
			{
				return Owner.Find<NodeActionsBehaviour>( x=>x.ContanisAction(this) );
			} 
		}

		public Node ParentNode 
		{
			get 
			{
				// Reruns the behaviour search on every access.
				return Owner.Find<Node>( x=>x.HasBehaviour(ParentActionsBehavior) );
			} 
		}
	}
}
