/*
 * Holds one ParameterInfo, created only by code in the same assembly, and exposes it read-only.
 */
using System.Reflection;

namespace GalteVelReflectionUtility
{
    public class ParameterDescriptor
    {
        internal  ParameterDescriptor(ParameterInfo inInfo)
        {
            info = inInfo;
        }
        private readonly ParameterInfo info;
        public ParameterInfo Info { get { return info; } }
    }
}
