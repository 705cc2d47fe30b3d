/*
 * On entering, copies one variable into another by reflection. It scans the target variable's type
 * for a method marked AssignValueMethodAttribute that accepts the source variable's type, then
 * invokes it on the target with the source as its only argument. Only the first compatible method
 * runs. If either variable is unset nothing happens, and if no method matches an error is logged.
 */
using System;
using UnityEngine;
using GalteVelReflectionUtility;

namespace GalteVel
{
	[MenuLocation("Basic/Assign value")]	
	public class AssignValue : Action, IOnEnterHandler
	{
		[SerializeField]
		private Variable from;
		[SerializeField]
		private Variable to;
		
		/// <summary>
		/// Reused on every call so no arrays are allocated; they hold the single argument's type
		/// and value.
		/// </summary>
		private Type[] parameterTypes = new Type[1];
		private Type[] attributes = new Type[]{ typeof(AssignValueMethodAttribute) };
		private Variable[] parameters = new Variable[1];
		
		public void OnEnter(Transition transition)
		{
			if (from == null || to == null)
				return;
			TypeDescriptor descriptor = ReflectionUtility.GetDescriptor(to.GetType());
			bool isCompatible = false;
			parameterTypes[0] = from.GetType();
			for (int i = 0; i < descriptor.MethodsInfo.MethodsCount; i++)
			{
				MethodDescriptor method = descriptor.MethodsInfo.GetMethodDescriptor(i);
				if (!method.IsCompatibleMethod(parameterTypes, attributes))
					continue;
				parameters[0] = from;
				method.Info.Invoke(to, parameters);
				isCompatible = true;
				break;
			}
			if (!isCompatible)
			{
				Debug.LogError("Can't assign " + from.GetType().Name + " to " + to.GetType().Name);
			}
		}
	}
}
