// A type chosen for a node, stored by its full name; Descriptor describes it (null while unset or unknown).
using System;
using UnityEngine;
using GalteVelReflectionUtility;

namespace GalteVel
{
	[Serializable]
	public class TypeReference
	{
		[SerializeField]
		private string typeName;

		private TypeDescriptor descriptor;

		public TypeReference()
		{
		}

		public TypeDescriptor Descriptor
		{
			get
			{
				if (descriptor == null)
				{
					Type type = StateMachine.FindType(typeName);
					if (type != null && IsAllowedType(type))
					{
						descriptor = ReflectionUtility.GetDescriptor(type);
					}
				}
				return descriptor;
			}
		}

		public virtual bool IsAllowedType(Type type)
		{
			return true;
		}
	}
}
