/*
 * Builds the ordered list of method descriptors for one described type: first the methods
 * reflection returns for the type itself, then those of each base type descriptor, skipping
 * entries already in the list. Everything is gathered in the constructor; afterwards access is by
 * index, returning null outside the range.
 */
using System.Collections.Generic;
using System.Reflection;

namespace GalteVelReflectionUtility
{
    public class MethodsInfo
    {
        private static BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance;
            

        readonly TypeDescriptor typeDescriptor;
        List<MethodInfo> infos;

        private List<MethodDescriptor> descriptors = new List<MethodDescriptor>();

        internal MethodsInfo(TypeDescriptor inDescriptor)
        {
            typeDescriptor = inDescriptor;
            // Public, non-public, static and instance methods are requested; infos is a mutable
            // copy because base-type methods are appended to it later.
            infos = new List<MethodInfo>(typeDescriptor.Type.GetMethods(flags));

            for (int i = 0; i < infos.Count; i++)
            {
                MethodInfo info = infos[i];
                MethodDescriptor desc = new MethodDescriptor(info);
                if (descriptors.Contains(desc))
                {
                    continue;
                }

                descriptors.Add(desc);
            }

            for (int i = 0; i < typeDescriptor.BaseTypesInfo.BaseTypesCount; i++)
            {
                TypeDescriptor baseDescriptor = typeDescriptor.BaseTypesInfo.GetBaseDescriptor(i);
                // Reading MethodsInfo builds the base descriptor's list lazily, and that list in
                // turn merges the methods of that base's own base types.
                MethodsInfo methods = baseDescriptor.MethodsInfo;
                for (int u = 0; u < methods.MethodsCount; u++)
                {
                    MethodDescriptor methodDesc = methods.GetMethodDescriptor(u);
                    if (descriptors.Contains(methodDesc))
                    {
                        continue;
                    }
                    descriptors.Add(methodDesc);
                    // Merged base methods are recorded in infos as well as in descriptors.
                    infos.Add(methodDesc.Info);
                }
            }
        }

        public int MethodsCount { get { return descriptors.Count; } }

        public MethodDescriptor GetMethodDescriptor(int inIndex)
        {
            if (inIndex < 0 || inIndex >= MethodsCount)
            {
                return null;
            }
            return descriptors[inIndex];
        }
    }
}
