/*
 * Describes one System.Type and serves as the hub for its reflection data: generic information,
 * base and derived types, fields, attributes and methods are each computed on first access and
 * cached. Equality and hashing follow the wrapped Type, so two descriptors of the same type
 * compare equal in lists and dictionaries. Descriptors for related types are obtained through
 * ReflectionUtility so they share its registry.
 */
using System;

namespace GalteVelReflectionUtility
{
    public sealed class TypeDescriptor
    {
        readonly Type type;
        public Type Type { get { return type; } }  

        internal TypeDescriptor(Type inType)
        {
            type = inType;
        }

        private Type[] genericParameters = null;
        public Type[] GenericParameters
        {
            get
            {
                InitGeneric();
                return genericParameters;
            }
        }

        public bool IsGenericType
        {
            get
            {
                InitGeneric();
                return type.IsGenericType;
            }
        }

        public int GenericParametersCount
        {
            get
            {
                InitGeneric();
                return genericParameters.Length;
            }
        }

        private TypeDescriptor[] genericParameterConstants = null;
        public TypeDescriptor[] GenericParameterConstants
        {
            get
            {
                InitGeneric();
                return genericParameterConstants;
            }
           }
        public int GenericParametersConstantsCount
        {
            get
            {
                InitGeneric();
                return genericParameterConstants.Length;
            }
        }

        /// <summary>
        /// genericParameters doubles as the done flag and is assigned before the constraint loop,
        /// so a nested call during that loop returns at once.
        /// </summary>
        private void InitGeneric()
        {
            if (genericParameters != null)
            {
                return;
            }

            // For a generic type this yields its type arguments, or its own type parameters when
            // it is an open definition; otherwise an empty array, never null.
            genericParameters = type.IsGenericType ? type.GetGenericArguments() : new Type[0];
            // Constraints are read only when the described type is itself a generic parameter,
            // e.g. T in where T : IComparable yields one descriptor for IComparable; for any other
            // type the array is empty.
            var types = type.IsGenericParameter ? type.GetGenericParameterConstraints() : new Type[0];
            genericParameterConstants = new TypeDescriptor[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                genericParameterConstants[i] = ReflectionUtility.GetDescriptor(types[i]);
            }
        }

        private BaseTypesInfo baseTypesInfo = null;

        /// <summary>
        /// Each holder is created on first read from this descriptor or its Type; the FieldsInfo
        /// and MethodsInfo constructors in turn read BaseTypesInfo and the base descriptors.
        /// </summary>
        public BaseTypesInfo BaseTypesInfo { get { return baseTypesInfo = baseTypesInfo ?? new BaseTypesInfo(this); } }

        private DerivedTypesInfo derivedTypesInfo = null;
        public DerivedTypesInfo DerivedTypesInfo { get { return derivedTypesInfo = derivedTypesInfo ?? new DerivedTypesInfo(this); } }

        private FieldsInfo fieldsInfo = null;
        public FieldsInfo FieldsInfo { get { return fieldsInfo = fieldsInfo ?? new FieldsInfo(this); } }

        private AttributesInfoHolder attributesInfoHolder = null;
        public AttributesInfoHolder AttributesInfoHolder { get { return attributesInfoHolder = attributesInfoHolder ?? new AttributesInfoHolder(type); } }

        private MethodsInfo methodsInfo = null;
        public MethodsInfo MethodsInfo { get { return methodsInfo = methodsInfo ?? new MethodsInfo(this); } }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            TypeDescriptor desc = obj as TypeDescriptor;
            if (desc == null)
            {
                return false;
            }
            // Compares the wrapped types, matching GetHashCode below.
            return desc.type == type;
        }

        public override int GetHashCode()
        {
            return type.GetHashCode();
        }

        public override string ToString()
        {
            return "Descriptor of " + type.Name;
        }
    }
}
