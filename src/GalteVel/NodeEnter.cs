// The entry of a node, a transition's target; Parent.Parent is the node.
namespace GalteVel
{
	public class NodeEnter : StateMachineObject
	{
		public NodeEnterBehaviour Parent
		{
			get
			{
				return Owner.Find<NodeEnterBehaviour>(x => x.Enter == this);
			}
		}
	}
}
