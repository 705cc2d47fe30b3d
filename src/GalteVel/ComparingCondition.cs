/*
 * Base for comparing conditions. GetIsSatisfied finds, on variableA's type, a method marked with
 * the given attribute that takes variableB's type and a BoolVariable. It invokes it as A.method(B,
 * result) and reads the boolean left in a shared result variable. The three-valued result lets
 * callers tell a logged, unsupported type pair from a false comparison.
 */
using System;
using UnityEngine;
using GalteVelReflectionUtility;

namespace GalteVel
{
	public abstract class ComparingCondition : Condition
	{
		[SerializeField]
		protected Variable variableA;
		[SerializeField]
		protected Variable variableB;
		[HideInInspector]
		private BoolVariable result;
		private Type[] parameterTypes = new Type[] { null, typeof(BoolVariable) };
		private Type[] attributes = new Type[1];
		private Variable[] parameters = new Variable[2];

		/// <summary>
		/// Created lazily through the owner the first time a comparison runs.
		/// </summary>
		protected BoolVariable Result
		{
			get
			{
				if (result == null)
				{
					result = Owner.CreateStateMachineObject<BoolVariable>();
				}
				return result;
			}
		}

		protected ComparingResult GetIsSatisfied (Type attributeType)
		{
			if (variableA == null || variableB == null)
			{
				// With a null operand no method is looked up. Two nulls count as Satisfied for
				// Equal only, so both null with Greater gives NotSatisfied, and exactly one null
				// gives NotSatisfied for any attribute.
				return variableA == variableB && attributeType == typeof(EqualMethodAttribute) ? ComparingResult.Satisfied : ComparingResult.NotSatisfied;
			}
			// Reset first so a method that never writes the result reads as false.
			Result.BoolValue = false;
			attributes[0] = attributeType;
			TypeDescriptor descriptor = ReflectionUtility.GetDescriptor(variableA.GetType());
			bool isCompatible = false;
            parameterTypes[0] = variableB.GetType();
            for (int i = 0; i < descriptor.MethodsInfo.MethodsCount; i++)
			{
				MethodDescriptor method = descriptor.MethodsInfo.GetMethodDescriptor(i);
				if (!method.IsCompatibleMethod(parameterTypes, attributes))
					continue;
				parameters[0] = variableB;
				parameters[1] = Result;
				method.Info.Invoke(variableA, parameters);
				isCompatible = true;
				break;
			}
			if (!isCompatible)
			{
				Debug.LogError("Can't compare " + variableA + " " + variableB + " in node " + Parent.Exit.Parent.Parent);
				return ComparingResult.NotSupported;
			}
			return Result.BoolValue ? ComparingResult.Satisfied : ComparingResult.NotSatisfied;
		}

        protected enum ComparingResult
        {
            Satisfied,
            NotSatisfied,
            NotSupported
        }
    }
}
