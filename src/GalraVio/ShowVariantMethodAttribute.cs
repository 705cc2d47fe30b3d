using System;

namespace GalraVio
{
    /// <summary>
    /// Marks window method that shows variant.
    /// </summary>
    public class ShowVariantMethodAttribute : Attribute
    {
    }
}
