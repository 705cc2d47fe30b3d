/*
 * Wraps one reflected method, caching its parameter array and reflected type at construction and
 * building its attribute holder only on first access. IsCompatibleMethod is the main query: it
 * checks a candidate argument-type list against the parameters position by position, then filters
 * by attributes that must or must not be present on the method. Hash codes come from the wrapped
 * MethodInfo.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GalteVelReflectionUtility
{
    public class MethodDescriptor
    {
        internal MethodDescriptor(MethodInfo inInfo)
        {
            info = inInfo;
            parameterInfos = info.GetParameters();
            for (int i = 0; i < parameterInfos.Length; i++)
            {
                ParameterInfo p = parameterInfos[i];
                parameterTypes.Add(new ParameterDescriptor(p));
            }
            reflectedType = info.ReflectedType;
        }
        private readonly MethodInfo info;
        public MethodInfo Info { get { return info; } }

        private ParameterInfo[] parameterInfos;
        public int ParametersCount { get { return parameterInfos.Length; } }
        
        /// <summary>
        /// Inside this method parameterTypes is the argument array, hiding the field of the same
        /// name; it must be non-null, while either attribute array may be null to skip its check.
        /// </summary>
        public bool IsCompatibleMethod(Type[] parameterTypes, Type[] requiredAttributes, Type[] notAllowedAttributes = null)
        {
            if (parameterInfos.Length != parameterTypes.Length)
            {
                return false;
            }

            for (int i = 0; i < parameterTypes.Length; i++)
            {
                System.Type compareType = parameterTypes[i];
                System.Type type = parameterInfos[i].ParameterType;
                // A supplied type passes if it equals the parameter type or can be assigned to it:
                // string against an object parameter passes, object against a string parameter
                // fails. A mismatch or a count difference returns false before any attribute is
                // looked at.
                if (compareType != type
                    && !type.IsAssignableFrom(compareType))
                {
                    return false;
                }
            }

            if (requiredAttributes != null)
            {
                for (int i = 0; i < requiredAttributes.Length; i++)
                {
                    // Every required attribute must be present; the first missing one ends the
                    // check.
                    if (!AttributesInfo.HasAttribute(requiredAttributes[i], false))
                    {
                        return false;
                    }
                }
            }

            if (notAllowedAttributes != null)
            {
                for (int i = 0; i < notAllowedAttributes.Length; i++)
                {
                    // A single forbidden attribute present rejects the method.
                    if (AttributesInfo.HasAttribute(notAllowedAttributes[i], false))
                    {
                        return false;
                    }
                }
            }


            return true;
        }

        public ParameterInfo GetParameterInfo(int index)
        {
            if (index < 0 || index >= parameterInfos.Length)
            {
                return null;
            }
            return parameterInfos[index];
        }

        private List<ParameterDescriptor> parameterTypes = new List<ParameterDescriptor>(); 

        /// <summary>
        /// The type through which the method was reflected
        /// </summary>
        private readonly System.Type reflectedType;
        public System.Type ReflectedType { get { return reflectedType; } }

        private AttributesInfoHolder attributesInfo;
        /// <summary>
        /// Built on first read from the MethodInfo and cached for later calls.
        /// </summary>
        public AttributesInfoHolder AttributesInfo { get { return attributesInfo = attributesInfo ?? new AttributesInfoHolder(info); } }
        
        public override int GetHashCode()
        {
            return info.GetHashCode();
        }

        public override string ToString()
        {
            return "Method " + info.Name;
        }
    }
}
