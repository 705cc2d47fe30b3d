/*
 * Actions layer, offered in the menu as "Dialogue layer", that also accepts DialogueStatementNode
 * types.
 */
using GalteVel;

namespace GalraVio
{
    [MenuLocation("Dialogue layer")]
    public class DialogueLayer : ActionsLayer
    {
        public override bool CanBeAdded(System.Type type)
        {
            return base.CanBeAdded(type) || type == typeof(DialogueStatementNode);
        }
    }
}
