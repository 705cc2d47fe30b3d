/*
 * Collects every field of a described type, including those gathered from its base type
 * descriptors, into one ordered list and indexes that list by field name and by exact field type.
 * The constructor does all the work: it reads the type's own fields, appends base-type field
 * descriptors not already present, then fills a single lookup dictionary. Lookups by index, name
 * or type afterwards read only these cached lists and return null or zero when nothing matches.
 */
using System.Collections.Generic;
using System.Reflection;

namespace GalteVelReflectionUtility
{
    public class FieldsInfo
    {
        /// <summary>
        /// Covers public and non-public, instance and static members, so private and static fields
        /// are listed too.
        /// </summary>
        private static BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public |
                                            BindingFlags.Static;
        private TypeDescriptor typeDescriptor;
        private FieldInfo[] infos;

        private List<FieldDescriptor> fieldInfos = new List<FieldDescriptor>();
        /// <summary>
        /// Shared by name keys (string) and type keys (System.Type); a string never equals a Type,
        /// so the two kinds of key do not collide. Each list keeps the order of fieldInfos.
        /// </summary>
        Dictionary<object, List<FieldDescriptor>> descriptors = new Dictionary<object, List<FieldDescriptor>>();

        public FieldsInfo(TypeDescriptor inDescriptor)
        {
            typeDescriptor = inDescriptor;
            infos = typeDescriptor.Type.GetFields(flags);
            for (int i = 0; i < infos.Length; i++)
            {
                FieldInfo info = infos[i];
                fieldInfos.Add(new FieldDescriptor(info));
            }

            // Reading a base descriptor's FieldsInfo builds it lazily first, so base types are
            // processed before this constructor finishes, and their descriptors land after the
            // type's own fields.
            for (int j = 0; j < typeDescriptor.BaseTypesInfo.BaseTypesCount; j++)
            {
                TypeDescriptor baseDescriptor = typeDescriptor.BaseTypesInfo.GetBaseDescriptor(j);
                for (int k = 0; k < baseDescriptor.FieldsInfo.FieldDescriptorsCount; k++)
                {
                    FieldDescriptor fieldDescriptor = baseDescriptor.FieldsInfo.GetFieldDescriptor(k);
                    // Skips descriptors the list already holds, judged by FieldDescriptor
                    // equality.
                    if (fieldInfos.Contains(fieldDescriptor))
                    {
                        continue;
                    }
                    fieldInfos.Add(fieldDescriptor);
                }
            }

            for (int k = 0; k < fieldInfos.Count; k++)
            {
                FieldDescriptor desc = fieldInfos[k];
                // name
                List<FieldDescriptor> list = null;
                if (!descriptors.TryGetValue(desc.Info.Name, out list))
                {
                    list = new List<FieldDescriptor>();
                    descriptors.Add(desc.Info.Name, list);
                }

                // type
                System.Type type = desc.Info.FieldType;
                // Keyed by the exact declared FieldType: a List<int> field is found under
                // typeof(List<int>) only, not under an interface or base type it implements.
                List<FieldDescriptor> typeList = null;
                if (!descriptors.TryGetValue(type, out typeList))
                {
                    typeList = new List<FieldDescriptor>();
                    descriptors.Add(type, typeList);
                }
                typeList.Add(desc);

                // Example: fields a:int, b:string, c:int give one-entry name lists and type lists
                // int→[a, c] and string→[b], so GetFieldDescriptor(typeof(int), 1) returns c.
                list.Add(desc);
            }
        }

        public TypeDescriptor Descriptor { get { return typeDescriptor; } }
        public int FieldDescriptorsCount { get { return fieldInfos.Count; } }

        /// <summary>
        /// Returns null, not an empty list, when the key was never indexed.
        /// </summary>
        private List<FieldDescriptor> GetList(object inKey)
        {
            List<FieldDescriptor> desc = null;
            descriptors.TryGetValue(inKey, out desc);
            return desc;         
        }

        #region Get By Index

        public FieldDescriptor GetFieldDescriptor(int inIndex)
        {
            if (inIndex < 0 || inIndex >= FieldDescriptorsCount)
            {
                return null;
            }
            return fieldInfos[inIndex];
        }
        #endregion

        #region Get By Type
        private int GetFieldsCountInternal(object inKey)
        {
            List<FieldDescriptor> list = GetList(inKey);
            return list == null ? 0 : list.Count;
        }

        public int GetFieldsCount(string inName)
        {
            return GetFieldsCountInternal(inName);
        }

        public int GetFieldsCount(System.Type inType)
        {
            return GetFieldsCountInternal(inType);
        }


        #endregion

        #region Get By Name Or Type

        /// <summary>
        /// Shared by the name and type overloads; a negative index, an unknown key or an index past
        /// the key's list all yield null rather than throwing.
        /// </summary>
        private FieldDescriptor GetFieldDescriptorInternal(object inKey, int inIndex = 0)
        {
            if (inIndex < 0)
            {
                return null;
            }
            List<FieldDescriptor> list = GetList(inKey);
            if (list == null)
            {
                return null;
            }
            if (inIndex >= list.Count)
            {
                return null;
            }
            return list[inIndex];
        }

        public FieldDescriptor GetFieldDescriptor(string inName, int inIndex = 0)
        {
            return GetFieldDescriptorInternal(inName, inIndex);
        }

        public FieldDescriptor GetFieldDescriptor(System.Type inType, int inIndex = 0)
        {
            return GetFieldDescriptorInternal(inType, inIndex);
        }

        #endregion

    }
}
