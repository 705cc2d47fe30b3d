/*
 * Contract for a holder asked whether an action of a given Type may be added.
 */
using System;

namespace GalteVel
{
    public interface IActionHolder
    {
        bool CanBeAdded(Type type);
    }
}
