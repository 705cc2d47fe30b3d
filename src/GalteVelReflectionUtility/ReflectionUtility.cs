/*
 * Keeps a process-wide registry of TypeDescriptor objects, one per System.Type, filled lazily on
 * first use from every assembly loaded in the current AppDomain. Lookups by type return the
 * registered descriptor or register a new one, so each type maps to a single shared descriptor;
 * lookups by index follow registration order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalteVelReflectionUtility
{
    public static class ReflectionUtility
    {
        static Dictionary<System.Type, TypeDescriptor> descriptorsByType;
        static List<TypeDescriptor> descriptors;

        static bool isInitialized = false;

        static void Init()
        {
            if (isInitialized)
            {
                return;
            }
            descriptorsByType = new Dictionary<System.Type, TypeDescriptor>();
            descriptors = new List<TypeDescriptor>();
            var assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                // An assembly whose GetTypes throws is skipped entirely and silently, while a
                // failure for a single type is logged through Unity's Debug.LogError and scanning
                // continues.
                try
                {
                    var types = assembly.GetTypes();
                    foreach (var type in types)
                    {
                        try
                        {
                            AddDescriptor(type);
                        }
                        catch (System.Exception exp)
                        {
                            Debug.LogError(exp.Message + " " + exp.StackTrace);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
            // Set only after the scan, so assemblies loaded later are never scanned; their types
            // enter only through GetDescriptor(Type).
            isInitialized = true;
        }


        private static TypeDescriptor AddDescriptor(System.Type type)
        {
            TypeDescriptor desc = new TypeDescriptor(type);
            // Dictionary.Add throws on a type already registered; this is reached only after a
            // failed lookup or during the first scan.
            descriptorsByType.Add(type, desc);
            descriptors.Add(desc);
            return desc;
        }

        public static int DescriptorsCount
        {
            get
            {
                Init();
                return descriptors.Count;
            }
        }

        public static TypeDescriptor GetDescriptor(System.Type inType)
        {
            if (inType == null)
            {
                return null;
            }

            Init();
            TypeDescriptor declTypeInfo = null;
            descriptorsByType.TryGetValue(inType, out declTypeInfo);
            if (declTypeInfo == null)
            {
                // Types GetTypes does not list, such as constructed generics like List<int>, are
                // registered here on demand and appended, so DescriptorsCount can grow while
                // existing indices stay valid.
                return AddDescriptor(inType);
            }
            return declTypeInfo;
        }

        public static TypeDescriptor GetDescriptor<T>()
        {
            return GetDescriptor(typeof (T));
        }

        public static TypeDescriptor GetDescriptor(int inIndex)
        {
            // DescriptorsCount runs Init, so the bounds check already sees the scanned registry.
            if (inIndex < 0 || inIndex >= DescriptorsCount)
            {
                return null;
            }
            Init();
            return descriptors[inIndex];
        }
    }
}
