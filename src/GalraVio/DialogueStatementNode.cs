/*
 * ActionNode subclass with no members of its own; DialogueLayer accepts it.
 */
namespace GalraVio
{
    public class DialogueStatementNode : GalteVel.ActionNode
    {

    }
}
