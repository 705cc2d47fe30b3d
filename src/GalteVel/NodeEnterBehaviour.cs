// The part of a node that transitions lead to: it holds the node's entry.
using UnityEngine;

namespace GalteVel
{
	public class NodeEnterBehaviour : StateMachineObject, IInitializableStateMachineObject
	{
		[SerializeField]
		private NodeEnter enter;

		public NodeEnter Enter
		{
			get
			{
				return enter;
			}
		}

		public Node Parent
		{
			get
			{
				return Owner.Find<Node>(x => x.NodeEnterBehaviour == this);
			}
		}

		public void Initialize()
		{
			enter = Owner.CreateStateMachineObject<NodeEnter>();
		}
	}
}
