using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalteVel
{
	public class EventLayer : NodeLayer, IAction, IOnEventHandler
	{
		private HashSet<Node> visitedNodes = new HashSet<Node>();

		public override bool CanBeAdded(Type type)
		{
			return type == typeof(ActionNode) || type.IsSubclassOf(typeof(ActionNode));
		}

		public void OnEvent (string eventName, object eventData = null)
		{
			if (eventName != LayerName)
				return;
			ActionNode node = DefaultNode;
			if (node == null)
				return;
			
			//Every time a new event is sent - visitedNodes should be clear
			visitedNodes.Clear();
			// Entering in the node
			node.OnEnter(null);
			// Start to update
			Transition ready = null;
			while (true)
			{
				node.Update();
				visitedNodes.Add(node);
				// Select a "ready" transition
				ready = node.NodeExitBehaviour.GetSatisfiedTransition();
				// If none is ready then stop
				if (ready == null)
					break;

                // Move to next node
                ActionNode nextNode = ready.Target.Parent.Parent as ActionNode;
				if (visitedNodes.Contains (nextNode))
                {
                    node.OnExit(null);
                    return;
                }

				node.OnExit(ready);
				node = nextNode;
				node.OnEnter(ready);
			}
		}
	}
}
