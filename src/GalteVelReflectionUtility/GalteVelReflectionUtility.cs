using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GalteVelReflectionUtility
{
    /// <summary>
    /// Describes attributes of a member (field or property) or type.
    /// </summary>
    public class AttributesInfoHolder
    {
        class AttributesData
        {
            object[] attributes;
            Dictionary<Type, List<object>> attributesByType = new Dictionary<Type, List<object>>();

            public AttributesData()
            {
            }

            public object[] Attributes
            {
                get
                {
                    return attributes;
                }

                set
                {
                    attributes = value;
                    for (int i = 0; i < value.Length; i++)
                    {
                        object attribute = value[i];
                        Type type = attribute.GetType();
                        List<object> typeAttributes = null;
                        if (!attributesByType.TryGetValue(type, out typeAttributes))
                        {
                            typeAttributes = new List<object>();
                            attributesByType.Add(type, typeAttributes);
                        }
                        typeAttributes.Add(attribute);
                    }
                }
            }

            public bool HasAttribute(Type inType)
            {
                return AttributesCount(inType) != 0;
            }

            public int AttributesCount(Type inType)
            {
                List<object> keyAttributes = null;
                if (!attributesByType.TryGetValue(inType, out keyAttributes))
                {
                    return 0;
                }
                return keyAttributes.Count;
            }

            public object GetAttribute(Type inType, int inIndex = 0)
            {
                if (inIndex < 0)
                {
                    return null;
                }
                List<object> keyAttributes = null;
                if (!attributesByType.TryGetValue(inType, out keyAttributes))
                {
                    return null;
                }
                if (inIndex >= keyAttributes.Count)
                {
                    return null;
                }
                return keyAttributes[inIndex];
            }
        }

        readonly ICustomAttributeProvider attributesProvider;
        AttributesData[] data = new[] { new AttributesData(), new AttributesData() };

        internal AttributesInfoHolder(ICustomAttributeProvider inAttributesProvider)
        {
            attributesProvider = inAttributesProvider;
            data[BoolToIndex(false)].Attributes = attributesProvider.GetCustomAttributes(false);
            data[BoolToIndex(true)].Attributes = attributesProvider.GetCustomAttributes(true);
        }

        int BoolToIndex(bool inValue)
        {
            return inValue ? 1 : 0;
        }
        
        bool IndexToBool(int inIndex)
        {
            return inIndex == 0 ? false : true;
        }

        /// <summary>
        /// Returns attribute by key type.
        /// </summary>
        /// <param name="inType">Type of attribute.</param>
        /// <param name="inInherit">If <c>true</c>, searches for custom attributes along match along inheritance chain.</param>
        /// <param name="inIndex">Index of attribute (can be greater then 0 if there are required more then 1 attributes of the same type).</param>
        /// <returns>Attribute with specified key type and index.</returns>
        public object GetAttribute(Type inType, bool inInherit, int inIndex = 0)
        {
            AttributesData attributesFlaged = data[BoolToIndex(inInherit)];
            return attributesFlaged.GetAttribute(inType, inIndex);
        }

        /// <summary>
        /// Returns attribute by key type.
        /// </summary>
        /// <typeparam name="T">Type of attribute.</typeparam>
        /// <param name="inInherit">If <c>true</c> looks along the inheritance chain of key attribute's type.</param>
        /// <param name="inIndex">Index of attribute (can be greater then 0 if there are required more then 1 attributes of the same type).</param>
        /// <returns>Attribute with specified key type and index.</returns>
        public T GetAttribute<T>(bool inInherit, int inIndex = 0) where T : class
        {
            return GetAttribute(typeof(T), inInherit, inIndex) as T;
        }

        /// <summary>
        /// Returns the number of attributes of key type.
        /// </summary>
        /// <param name="inType">Type of attribute.</param>
        /// <param name="inInherit">If <c>true</c>, checks along the inheritance chain of attribute's type.</param>
        /// <returns>Number of found attributes.</returns>
        public int GetAttributesCount(Type inType, bool inInherit)
        {
            AttributesData attributesFlaged = data[BoolToIndex(inInherit)];
            return attributesFlaged.AttributesCount(inType);
        }

        /// <summary>
        /// Returns the number of attributes of key type.
        /// </summary>
        /// <typeparam name="T">Type of attribute.</typeparam>
        /// <param name="inInherit">If <c>true</c> looks along the inheritance chain of key attribute's type.</param>
        /// <returns>Number of found attributes.</returns>
        public int GetAttributesCount<T>(bool inInherit) where T : class
        {
            return GetAttributesCount(typeof(T), inInherit);
        }

        /// <summary>
        /// Checkes if object has attribute of specified key type.
        /// </summary>
        /// <param name="inType">Type of attribute.</param>
        /// <param name="inInherit">If <c>true</c>, searches for custom attributes along match along inheritance chain.</param>
        /// <returns><c>True</c>, if object has attribute of specified type, <c>false</c> otherwise.</returns>
        public bool HasAttribute(Type inType, bool inInherit)
        {
            AttributesData attributesFlaged = data[BoolToIndex(inInherit)];
            return attributesFlaged.HasAttribute(inType);
        }

        /// <summary>
        /// Checkes if object has attribute of specified key type.
        /// </summary>
        /// <typeparam name="T">Type of attribute.</typeparam>
        /// <param name="inInherit">If <c>true</c> looks along the inheritance chain of key attribute's type.</param>
        /// <returns><c>True</c>, if object has attribute of specified type, <c>false</c> otherwise.</returns>
        public bool HasAttribute<T>(bool inInherit) where T : class
        {
            return HasAttribute(typeof(T), inInherit);
        }
    }

    /// <summary>
    /// Describes base types of a type and interfaces it implements.
    /// </summary>
    public sealed class BaseTypesInfo
    {
        /// <summary>
        /// Type descriptor of the type this object was created for.
        /// </summary>
        readonly TypeDescriptor typeDescriptor;
        /// <summary>
        /// List of all base type descriptors, from the nearest base type to the root.
        /// </summary>
        readonly List<TypeDescriptor> baseTypesDescriptorsChain = new List<TypeDescriptor>();
        /// <summary>
        /// Set of all base type descriptors.
        /// </summary>
        readonly HashSet<TypeDescriptor> baseTypeDescriptors = new HashSet<TypeDescriptor>();
        /// <summary>
        /// Set of all base types.
        /// </summary>
        readonly HashSet<Type> baseTypes = new HashSet<Type>();
        /// <summary>
        /// List of all interfaces the type this object was created for implements.
        /// </summary>
        readonly List<Type> interfacesList = new List<Type>();

        /// <summary>
        /// Initializes state of <see cref="BaseTypesInfo"/>.
        /// </summary>
        /// <param name="descriptor">Type descriptor of the type for which the object is being created.</param>
        internal BaseTypesInfo(TypeDescriptor descriptor)
        {
            typeDescriptor = descriptor;

            //Collecting all base type and putting them into a Chain.
            for (Type type = descriptor.Type.BaseType; type != null; type = type.BaseType)
            {
                TypeDescriptor baseDescriptor = ReflectionUtility.GetDescriptor(type);
                baseTypesDescriptorsChain.Add(baseDescriptor);
                baseTypeDescriptors.Add(baseDescriptor);
                baseTypes.Add(type);
            }

            //Adding all interfaces the provided descriptor type implements.
            Type t = descriptor.Type;
            interfacesList.AddRange(t.GetInterfaces()); 
        }

        /// <summary> 
        /// Number of base types of the type the decriptor is created for.
        /// </summary>
        public int BaseTypesCount { get { return baseTypesDescriptorsChain.Count; } }

        /// <summary>
        /// Number of interfaces the type descriptor's type implements.
        /// </summary>
        public int InterfacesCount { get { return interfacesList.Count; } }

        /// <summary>
        /// Returns an interface the type decriptor's type implements.
        /// </summary>
        /// <param name="index">Index of an interface.</param>
        /// <returns>Returns an interface type descriptor by provided index or <c>null</c> if index is invalid.</returns>
        public TypeDescriptor GetInterface(int index)
        {
            if (index < 0 || index >= InterfacesCount)
            {
                return null;
            }
            return ReflectionUtility.GetDescriptor(interfacesList[index]);
        }

        /// <summary>
        /// Returns index of a base type.
        /// </summary>
        /// <param name="inType">Type to be searched for.</param>
        /// <returns>Index of searched base type or <c>-1</c> if type doesn't belong to type descriptors chain.</returns>
        public int GetIndex(Type inType)
        {
            if (!IsSubClassOf(inType))
            {
                return -1;
            }
            return baseTypesDescriptorsChain.FindIndex(x => x.Type == inType);
        }

        /// <summary>
        /// Returns index of a base type.
        /// </summary>
        /// <param name="inDescriptor">Type descriptor to be searched for.</param>
        /// <returns>Index of searched base type or <c>-1</c> if descriptor doesn't belong to type descriptors chain.</returns>
        public int GetIndex(TypeDescriptor inDescriptor)
        {
            return GetIndex(inDescriptor.Type);
        }

        /// <summary>
        /// Returns base type descriptor by index.
        /// </summary>
        /// <param name="index">Index of a base descriptor in range from <c>0</c> to <see cref="BaseTypesInfo.BaseTypesCount"/>.</param>
        /// <returns>Base type descriptor with a corresponding index.</returns>
        public TypeDescriptor GetBaseDescriptor(int index)
        {
            if (index < 0 || index >= baseTypesDescriptorsChain.Count)
            {
                return null;
            }
            return baseTypesDescriptorsChain[index];
        }

        /// <summary>
        /// Checks if type's base types chain contain provided type.
        /// </summary>
        /// <param name="inType">Type to be checked for.</param>
        /// <returns><c>True</c> if type belongs type descriptors chain, <c>false</c> otherwise.</returns>
        public bool IsSubClassOf(Type inType) { return baseTypes.Contains(inType); }

        /// <summary>
        /// Checks if type's base types chain contain provided generic type.
        /// </summary>
        /// <typeparam name="T">Type to check for.</typeparam>
        /// <returns><c>True</c> if T belongs type descriptors chain, <c>false</c> otherwise.</returns>
        public bool IsSubClassOf<T>() { return IsSubClassOf(typeof(T)); }

        /// <summary>
        /// Checks if type's base types chain contain provided type.
        /// </summary>
        /// <param name="inDescriptor">Type to be checked for.</param>
        /// <returns><c>True</c> if type belongs type descriptors chain, <c>false</c> otherwise.</returns>
        public bool IsSubClassOf(TypeDescriptor inDescriptor) { return baseTypeDescriptors.Contains(inDescriptor); }
    }

    /// <summary>
    /// Describes types that are derived from a current type descriptor.
    /// </summary>
    public class DerivedTypesInfo
    {
        /// <summary>
        /// Type descriptor of a type for which type descriptor is retrieved.
        /// </summary>
        readonly TypeDescriptor descriptor;
        /// <summary>
        /// List of layers of inherited types (lower index means more base type, higher index means more derived types).
        /// </summary>
        List<List<TypeDescriptor>> derivedTypeDescriptors = new List<List<TypeDescriptor>>();
        List<TypeDescriptor> derivedTypeDescriptorsList = new List<TypeDescriptor>();

        /// <summary>
        /// Initializes a new <see cref="DerivedTypesInfo"/> object.
        /// </summary>
        /// <param name="inDescriptor">Type descriotor for which the object is being created for.</param>
        internal DerivedTypesInfo(TypeDescriptor inDescriptor)
        {
            descriptor = inDescriptor;
            for (int i = 0; i < ReflectionUtility.DescriptorsCount; i++)
            {
                TypeDescriptor currentDescriptor = ReflectionUtility.GetDescriptor(i);
                if (currentDescriptor.BaseTypesInfo.IsSubClassOf(descriptor))
                {
                    derivedTypeDescriptorsList.Add(currentDescriptor);
                }
            }
            for (int i = 0; i < derivedTypeDescriptorsList.Count; i++)
            {
                TypeDescriptor currentDescriptor = derivedTypeDescriptorsList[i];
                int index = currentDescriptor.BaseTypesInfo.GetIndex(descriptor);
                if (derivedTypeDescriptors.Count <= index)
                {
                    for (int j = derivedTypeDescriptors.Count; j <= index; j++)
                    {
                        derivedTypeDescriptors.Add(new List<TypeDescriptor>());
                    }
                }
                derivedTypeDescriptors[index].Add(currentDescriptor);
            }
        }

        /// <summary>
        /// Type descriptor of a type for which derived types info is retrieved.
        /// </summary>
        public TypeDescriptor Descriptor { get { return descriptor; } }

        /// <summary>
        /// Returns numbers of derived types.
        /// </summary>
        public int DerivedTypesCount { get { return derivedTypeDescriptorsList.Count; } }

        /// <summary>
        /// Returns number of inheritance layers.
        /// </summary>
        public int InheritanceLayersCount { get { return derivedTypeDescriptors.Count; } }

        /// <summary>
        /// Returns number of derived types on a specified inheritance layer
        /// </summary>
        /// <param name="inLayerIndex">Index of a layer.</param>
        /// <returns>Number of derived types or <c>0</c>, if index is invalid.</returns>
        public int GetLayerTypesCount(int inLayerIndex)
        {
            if (inLayerIndex < 0 || inLayerIndex >= InheritanceLayersCount)
            {
                return 0;
            }
            return derivedTypeDescriptors[inLayerIndex].Count;
        }

        /// <summary>
        /// Returns derived type at provided inheritance layer index and index of a type at this layer.
        /// </summary>
        /// <param name="inLayerIndex">Index of an inheritance layer.</param>
        /// <param name="inDescriptorIndex">Index of a type descriptor at an inheritance layer.</param>
        /// <returns>Type descriptor of a derived type or <c>null</c>, if one of parameters are invalid.</returns>
        public TypeDescriptor GetDerivedTypeDescriptor(int inLayerIndex, int inDescriptorIndex)
        {
            if (inLayerIndex < 0 || inLayerIndex >= InheritanceLayersCount)
            {
                return null;
            }
            List<TypeDescriptor> layer = derivedTypeDescriptors[inLayerIndex];
            if (inDescriptorIndex < 0 || inDescriptorIndex >= layer.Count)
            {
                return null;
            }
            return layer[inDescriptorIndex];
        }

        /// <summary>
        /// Returns derived type at provided index.
        /// </summary>
        /// <param name="inIndex">Index of derived type.</param>
        /// <returns>Type descriptor of derived type or <c>null</c>, if index is invalid.</returns>
        public TypeDescriptor GetDerivedTypeDescriptor(int inIndex)
        {
            if (inIndex < 0 || inIndex >= derivedTypeDescriptorsList.Count)
            {
                return null;
            }
            return derivedTypeDescriptorsList[inIndex];
        }

        /// <summary>
        /// Checks if type of this object derives from the provided type.
        /// </summary>
        /// <param name="inDescriptor">Type descriptor to be tested.</param>
        /// <returns><c>True</c> if type for this object is base for provided type, <c>false</c> otherwise.</returns>
        public bool IsBaseFor(TypeDescriptor inDescriptor)
        {
            return inDescriptor.BaseTypesInfo.IsSubClassOf(descriptor);
        }

        /// <summary>
        /// Checks if type of this object derives from the provided type.
        /// </summary>
        /// <param name="inType">Type to be tested.</param>
        /// <returns><c>True</c> if type for this object is base for provided type, <c>false</c> otherwise.</returns>
        public bool IsBaseFor(Type inType)
        {
            return ReflectionUtility.GetDescriptor(inType).BaseTypesInfo.IsSubClassOf(descriptor);
        }

        /// <summary>
        /// Checks if type of this object derives from the generic type T.
        /// </summary>
        /// <typeparam name="T">Type to be tested (must be a class).</typeparam>
        /// <returns><c>True</c> if type for this object is base for provided generic type, <c>false</c> otherwise.</returns>
        public bool IsBaseFor<T>()
        {
            return IsBaseFor(typeof(T));
        }
    }

    /// <summary>
    /// Describes a field of a type.
    /// </summary>
    public sealed class FieldDescriptor
    {
        /// <summary>
        /// Field info of this field.
        /// </summary>
        readonly FieldInfo info;
        /// <summary>
        /// Holds information about field's attributes.
        /// </summary>
        AttributesInfoHolder attributesInfoHolder;
        internal FieldDescriptor(FieldInfo inInfo)
        {
            info = inInfo;
        }

        /// <summary>
        /// Field info of this field.
        /// </summary>
        public FieldInfo Info { get { return info; } }

        /// <summary>
        /// Holds information about field's attributes.
        /// </summary>
        public AttributesInfoHolder AttributesInfoHolder
        {
            get
            {
                if (attributesInfoHolder == null)
                {
                    attributesInfoHolder = new AttributesInfoHolder(info);
                }
                return attributesInfoHolder;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            FieldDescriptor descriptor = obj as FieldDescriptor;
            if (descriptor == null)
            {
                return false;
            }
            FieldInfo descriptorField = descriptor.info;
            return descriptorField.DeclaringType == info.DeclaringType &&
                descriptorField.Name == info.Name &&
                descriptorField.FieldType == info.FieldType;
        }

        public override int GetHashCode()
        {
            return info.DeclaringType.GetHashCode() ^ info.Name.GetHashCode();
        }
    }
}
