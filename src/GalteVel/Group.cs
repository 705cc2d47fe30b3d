/*
 * Container of state machine objects that creates its children through the owning StateMachine and
 * keeps them in a serialized list. Membership checks and path building walk nested groups
 * depth-first, and OnObjectsCollected prunes list entries that became null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using GalteVel.Interfaces;

namespace GalteVel
{
	public abstract class Group : StateMachineObject, IObjectsRemovedHandler
	{
		[SerializeField]
		protected List<StateMachineObject> objects = new List<StateMachineObject>();
		[SerializeField]
		private string groupName = "Group";

		public string GroupName
		{
			get
			{
				return groupName;
			}
			set
			{
				// An empty or null name falls back to "Group".
				if (string.IsNullOrEmpty(value))
				{
					groupName = "Group";
				}
				else
				{
					groupName = value;
				}
			}
		}

		public bool IsRoot
		{
			get
			{
				var owner = Owner;
				// A group with no owner is treated as root.
				if (!owner)
					return true;
				return owner.LayersGroup == this || owner.VariablesGroup == this;
			}
		}

		public virtual StateMachineObject CreateSubObject(Type type)
		{
			// The type is checked first, so a rejected type is logged and nothing is created or
			// added.
			if (!CanBeAdded(type))
			{
				Debug.LogError(type.Name + " can't be added to group " + GetType().Name);
				return null;
			}
			StateMachineObject obj = Owner.CreateStateMachineObject(type);
			objects.Add(obj);
			return obj;
		}

		public T CreateSubObject<T>() where T : StateMachineObject, new()
		{
			return CreateSubObject(typeof(T)) as T;
		}

		public bool Contains(StateMachineObject obj, bool includeChildren)
		{
			bool contains = objects.Contains(obj);
			if (contains)
			{
				return true;
			}
			if (includeChildren)
			{
				for (int i = 0; i < objects.Count; i++)
				{
					Group gr = objects[i] as Group;
					if (gr == null)
					{
						continue;
					}
					if (gr.Contains(obj, true))
					{
						return true;
					}
				}
			}
			return false;
		}

		public string GetObjectPath(StateMachineObject obj)
		{
			if (!Contains(obj, true))
			{
				return null;
			}
			StringBuilder builder = new StringBuilder();
			return GetObjectPath(obj, builder);
		}

		/// <summary>
		/// Appends this group's name and stops at the group that directly holds obj, otherwise
		/// descends into the child group containing it. For example, obj inside group B inside root
		/// A yields "A/B"; obj's own name is not included.
		/// </summary>
		private string GetObjectPath(StateMachineObject obj, StringBuilder builder)
		{
			if (builder.Length != 0)
			{
				builder.Append('/');
			}
			builder.Append(this.GroupName);
			if (Contains(obj, false))
			{
				return builder.ToString();
			}
			for (int i = 0; i < objects.Count; i++)
			{
				Group gr = objects[i] as Group;
				if (gr == null)
				{
					continue;
				}
				if (gr.Contains(obj, true))
				{
					return gr.GetObjectPath(obj, builder);
				}
			}
			return null;
		}

		public virtual bool CanBeAdded(Type type)
		{
			Type currType = GetType();
			// Accepts this group's own type, its subclasses, and any Group subclass.
			return currType == type || type.IsSubclassOf(currType) || type.IsSubclassOf(typeof(Group));
		}

		public virtual void OnObjectsCollected()
		{
			objects.RemoveAll(x => x == null);
		}
	}
}
