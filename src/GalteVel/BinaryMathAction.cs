/*
 * Base for two-operand math actions. Subclasses pass a method marker attribute, and DoAction
 * searches the first variable's type for a method with that marker whose parameters fit the second
 * and result variables' types. That method is invoked on the first variable with (second, result),
 * so the operation writes into result. Only the first match runs, and an unset operand skips the
 * action.
 */
using System;
using UnityEngine;
using GalteVelReflectionUtility;

namespace GalteVel
{
	public abstract class BinaryMathAction : Action
	{
		[SerializeField]
		private Variable first;
		[SerializeField]
		private Variable second;
		[SerializeField]
		private Variable result;

		/// <summary>
		/// Buffers reused across calls so no arrays are allocated each time the action runs.
		/// </summary>
		private Type[] parameterTypes = new Type[2];
		private Type[] attributes = new Type[1];
		private Variable[] parameters = new Variable[2];
		
		protected void DoAction (Type attributeType)
		{
			if (first == null || second == null || result == null)
				return;

			TypeDescriptor descriptor = ReflectionUtility.GetDescriptor (first.GetType ());
			bool isCompatible = false;
			attributes[0] = attributeType;
			parameterTypes [0] = second.GetType ();
			parameterTypes[1] = result.GetType();
			parameters[0] = second;
			parameters[1] = result;
			for (int i = 0; i < descriptor.MethodsInfo.MethodsCount; i++) {
				MethodDescriptor method = descriptor.MethodsInfo.GetMethodDescriptor (i);
				if (!method.IsCompatibleMethod (parameterTypes, attributes))
					continue;
					
				parameters[0] = second;
				parameters[1] = result;
				
				method.Info.Invoke (first, parameters);
				isCompatible = true;
				break;
			}
			if (!isCompatible) {
				Debug.LogError ("Can't perform operation " + first.GetType().Name + " to " + second.GetType ().Name);
			}
		}
	}
}
