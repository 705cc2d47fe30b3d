/*
 * Group for layers. UpdateGroup and OnEvent forward to each held object implementing the
 * updatable-layer or event-handler interface, in list order, and only Layer subclasses may be
 * added.
 */
using System;
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Layers group")]
	public class LayersGroup : Group, IAction, IOnEventHandler, IUpdatableGroup
	{
		
		public void UpdateGroup ()
		{
            for (int i = 0; i < objects.Count; i++)
            {
                IUpdatableLayer layer = objects[i] as IUpdatableLayer;
                if (layer != null)
                    layer.UpdateLayer();
            }
		}
		
		public void OnEvent (string eventName, object eventData = null)
		{
			for (int i = 0; i < objects.Count; i++)
			{
                IOnEventHandler @event = objects[i] as IOnEventHandler;
                if (@event != null)
                    @event.OnEvent(eventName, eventData);
			}
		}
		
		public override bool CanBeAdded (Type type)
		{
			return type.IsSubclassOf (typeof(Layer));
		}
	}
}
