/*
 * Abstract dialogue statement variable whose subclasses align their localizations with their
 * parent group.
 */
using GalteVel;

namespace GalraVio
{
    public abstract class DialogueStatement : Variable
    {
        public abstract void EqualizeLocalizationsWithParentGroup();
    }
}
