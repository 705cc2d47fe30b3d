/*
 * Base asset type for everything a state machine holds. It records its owning StateMachine,
 * exposes a change event, and gets its ID from the owner. Its reflective traversal visits each
 * field that refers to another state machine object, directly, in lists or inside nested plain
 * objects, and hands each one to a callback. FindReferences collects these references, and
 * RestoreReferences replaces each with the owner's object of the same ID.
 */
using UnityEngine;
using System.Reflection;
using System;
using System.Collections;
using GalteVel.Interfaces;
using System.Collections.Generic;

namespace GalteVel
{
	[Serializable]
	public class StateMachineObject : ScriptableObject
	{
		[HideInInspector]
		[SerializeField]
		private StateMachine owner;
		private bool createdInRuntime = false;
		[SerializeField]
		[HideInInspector]
		private StateMachineObjectEvent onChanged = new StateMachineObjectEvent();
		
		public StateMachineObjectEvent OnChanged
		{
			get
			{
				return onChanged;
			}
		}
		
		private int originalID = -1;
		public int OriginalID
		{
			get { return originalID; }
		}
		
		public bool IsInstance
		{
			get
			{
				return originalID != -1 || createdInRuntime;
			}
		}
		
		public int ID
		{
			get
			{
				// Objects without an owner report -1.
				if (Owner == null)
					return -1;
				int id = Owner.GetObjectID(this);
				
				return id;
			}
		}

		public StateMachine Owner
		{
			get
			{
				return owner;
			}
			set
			{
				// The previous owner is told to remove this object before the new one is stored,
				// even when the same owner is assigned again.
				StateMachine prevOwner = owner;
				if (prevOwner != null)
				{
					prevOwner.RemoveFromStateMachine(this);
				}
				owner = value;
			}
		}
		
		public void NotifyOnChanged()
		{
			onChanged.Invoke(this);
		}

		public virtual void RestoreReferences()
		{

			RestoreReferences(this);
		}
		
		protected virtual void RestoreReferences(object obj)
		{
			TraverseAllReferences(obj, RestoreField, RestoreListItem);
		}
		
		/// <summary>
		/// Replaces the field only when the owner has an object with that ID, so unresolved
		/// references keep their old value.
		/// </summary>
		private void RestoreField(object obj, FieldInfo field, StateMachineObject currentValue)
		{
			StateMachineObject val = Owner.GetObjectByID(currentValue.ID);
			if (val)
				field.SetValue(obj, val);
		}

		/// <summary>
		/// Unlike fields, list items are overwritten even when the lookup returns nothing.
		/// </summary>
		private void RestoreListItem(IList list, int index, StateMachineObject currentValue)
		{
			StateMachineObject val = currentValue;
			list[index] = Owner.GetObjectByID(val.ID);
		}
		
		protected void TraverseAllReferences(object obj, Action<object, FieldInfo, StateMachineObject> fieldAction, Action<IList, int, StateMachineObject> arrayAction)
		{
			if (obj == null)
				return;
			DataDescriptor descriptor = ReflectionHelper.GetDescriptorFor(obj.GetType());
			for (int i = 0; i < descriptor.FieldsCount; i++)
			{
				FieldInfo fInfo = descriptor.GetFieldInfo(i);
				// Primitive and string fields are skipped, as is each field declared on
				// StateMachineObject itself, so owner and the change event are never visited.
				if (ShouldBeIgnodered(fInfo.FieldType, fInfo.DeclaringType))
				{
					continue;
				}
				
				object fValue = fInfo.GetValue(obj);
				if (fValue == null)
					continue;
				
				if (IsStateMachineObject(fInfo.FieldType))
				{
					StateMachineObject concreteObj = fValue as StateMachineObject;
					if (concreteObj != null)
					{
						fieldAction.Invoke(obj, fInfo, concreteObj);
					}
				}
				else if (IsList(fInfo.FieldType))
				{
					IList list = fValue as IList;
					if (list == null)
						continue;
					for (int j = 0; j < list.Count; j++)
					{
						object val = list [j];
						if (val == null)
						{
							continue;
						}
						if (ShouldBeIgnodered(val.GetType()))
							continue;
						if (IsStateMachineObject(val.GetType()))
						{
							StateMachineObject concreteObj = val as StateMachineObject;
							if (concreteObj != null)
							{
								arrayAction(list, j, concreteObj);
							}
						}
						else
						{
							// Plain list elements are searched recursively for nested references.
							TraverseAllReferences(val, fieldAction, arrayAction);
						}
					}
				}
				else if (!(fValue is UnityEngine.Object))
				{
					// Other non-Unity objects are searched recursively; Unity objects that are not
					// state machine objects are left alone.
					TraverseAllReferences(fValue, fieldAction, arrayAction);
				}
			}
		}
		
		public virtual void FindReferences(HashSet<StateMachineObject> references)
		{
			TraverseAllReferences(this, (objValue, info, currentValue) => references.Add(currentValue), (list, index, currentValue) => references.Add(currentValue));
		}

		private static bool ShouldBeIgnodered(Type type, Type declaringType)
		{
			return ShouldBeIgnodered(type) || declaringType == typeof(StateMachineObject);
		}

		private static bool ShouldBeIgnodered(Type type)
		{
			return type.IsPrimitive
                || type == typeof(string);
		}

		private static bool IsStateMachineObject (Type type)
		{
			return type == typeof(StateMachineObject) || type.IsSubclassOf(typeof(StateMachineObject));
		}

		private static bool IsList(Type type)
		{
			// Arrays and List<T> both implement IList, so both are traversed as lists.
			return type.GetInterface(typeof(IList).Name) != null;
		}

		public virtual void Delete()
		{
			// An owned object is removed through its owner; an unowned one is destroyed directly.
			if (Owner != null)
			{
				Owner.DeleteObject(this);
			}
			else
			{
				DestroyObject(this);
			}
			
		}
	}
}
