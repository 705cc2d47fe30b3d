using System;

namespace GalraVio
{
    /// <summary>
    /// Marks window method that shows statement.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ShowStatementMethodAttribute : Attribute
    {
    }
}
