using System;
using UnityEngine;

namespace GalteVel
{
    /// <summary>
    /// Indicates that field is a link between parameters and game components.
    /// Example of using:
    ///
    /// class MyClass
    /// {
    ///     [Reference]
    ///     protected int i;
    /// }
    /// 
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class Reference : Attribute
    {
        
    }
}
