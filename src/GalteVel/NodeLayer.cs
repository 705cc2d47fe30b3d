// A layer made of nodes, entered at its default node.
using UnityEngine;

namespace GalteVel
{
	public abstract class NodeLayer : Layer
	{
		[SerializeField]
		protected ActionNode defaultNode;

		public ActionNode DefaultNode
		{
			get
			{
				return defaultNode;
			}
			set
			{
				defaultNode = value;
			}
		}

		public virtual T CreateNode<T>() where T : Node
		{
			return CreateSubObject(typeof(T)) as T;
		}

		public bool ContainsNode(Node node)
		{
			return Contains(node, false);
		}
	}
}
