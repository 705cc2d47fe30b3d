// A state of a node layer: its enter behaviour (what transitions target), its actions and its exits.
using UnityEngine;

namespace GalteVel
{
	public class Node : StateMachineObject, IInitializableStateMachineObject
	{
		[SerializeField]
		private NodeEnterBehaviour nodeEnterBehaviour;
		[SerializeField]
		private NodeActionsBehaviour nodeActionsBehaviour;
		[SerializeField]
		private NodeExitBehaviour nodeExitBehaviour;

		public NodeEnterBehaviour NodeEnterBehaviour
		{
			get
			{
				return nodeEnterBehaviour;
			}
		}

		public NodeActionsBehaviour NodeActionsBehaviour
		{
			get
			{
				return nodeActionsBehaviour;
			}
		}

		public NodeExitBehaviour NodeExitBehaviour
		{
			get
			{
				return nodeExitBehaviour;
			}
		}

		public NodeLayer Parent
		{
			get
			{
				// Found by searching the owner's node layers on each read.
				return Owner.Find<NodeLayer>(x => x.ContainsNode(this));
			}
		}

		public bool HasBehaviour(NodeActionsBehaviour behaviour)
		{
			// A null behaviour never matches, so searching for the parent of null finds no node.
			return behaviour != null && nodeActionsBehaviour == behaviour;
		}

		public virtual void Initialize()
		{
			// Creates three new behaviours through the owner. Calling it again replaces the
			// references with fresh, empty behaviours.
			nodeEnterBehaviour = Owner.CreateStateMachineObject<NodeEnterBehaviour>();
			nodeActionsBehaviour = Owner.CreateStateMachineObject<NodeActionsBehaviour>();
			nodeExitBehaviour = Owner.CreateStateMachineObject<NodeExitBehaviour>();
		}
	}
}
