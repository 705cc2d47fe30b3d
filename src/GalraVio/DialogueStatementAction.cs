/*
 * Abstract Action base for dialogue statement actions, with no members.
 */
using GalteVel;

namespace GalraVio
{
    public abstract class DialogueStatementAction : Action
    {
    }
}
