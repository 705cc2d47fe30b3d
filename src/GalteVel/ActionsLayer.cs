/*
 * Drives one node at a time on each update call. When no node is active, it enters the layer's
 * default node, then updates the current node. Once that node reports it is ready to exit, it asks
 * the node's exit behaviour for a satisfied transition. On a transition, it calls exit on the old
 * node with that transition, switches to the node that owns the transition's target, and calls
 * enter on it. The first node created in the layer becomes its default.
 */
using System;
using UnityEngine;
using GalteVel.Interfaces;

namespace GalteVel
{
	public class ActionsLayer : NodeLayer, IUpdatableLayer
	{
		private Node currentNode;
		public Node CurrentNode
		{
			get
			{
				return currentNode;
			}
		}
		
		/// <summary>
		/// Clearing the node makes the next UpdateLayer enter the default node again, with a null
		/// transition.
		/// </summary>
		protected void ResetCurrentNode ()
		{
            currentNode = null;
		}
		
		public virtual void UpdateLayer ()
		{
			// Are we enter in action layer?
			if (currentNode == null)
			{
                currentNode = DefaultNode;
                if (currentNode != null)
                {
                    IOnEnterHandler onEnter = currentNode as IOnEnterHandler;
                    if (onEnter != null)
                        onEnter.OnEnter(null);
                }
			}
			// Is current node exist
			ActionNode actionNode;
			if (currentNode != null)
			{
                IOnUpdateHandler onUpdate = currentNode as IOnUpdateHandler;
                if (onUpdate != null)
                    onUpdate.Update();
				
				actionNode = currentNode as ActionNode;
				// The node keeps being updated until it reports ready to exit; transitions are not
				// checked before then.
				if (!actionNode.IsReadyToExit)
					return;
			}
			else
			{
				return;
			}

			// Ok, node is ready to exit, is there any satisfied transition?
            NodeExitBehaviour exitNodeBehaviour = currentNode.NodeExitBehaviour;
            Transition transition = exitNodeBehaviour.GetSatisfiedTransition();
			if (transition == null)
			{
                return;
			}

            // The target's parent's parent is the node the transition leads into; the old node is
            // exited before the switch so it still sees the transition.
            Node nextNode = transition.Target.Parent.Parent;
            IOnExitHandler onExit = currentNode as IOnExitHandler;
            if (onExit != null)
                onExit.OnExit(transition);

            currentNode = nextNode;
            IOnEnterHandler nextOnEnter = currentNode as IOnEnterHandler;
            if (nextOnEnter != null)
            {
                nextOnEnter.OnEnter(transition);
            }
		}
		
		public override T CreateNode<T>()
		{
			ActionNode node = base.CreateNode<T>() as ActionNode;
			if (DefaultNode == null)
			{
				DefaultNode = node;
			}

			return node as T;
		}

		public override bool CanBeAdded(Type type)
		{
			// Only exactly ActionNode is accepted here, not its subclasses.
			return type == typeof(ActionNode);
		}

		public override void OnObjectsCollected()
		{
			base.OnObjectsCollected();
			
			if (defaultNode == null)
			{
				defaultNode = null;
			}
		}
	}
}
