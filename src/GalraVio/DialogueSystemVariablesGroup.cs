/*
 * Variables group for the dialogue system that also accepts statement groups but rejects plain
 * VariablesGroup.
 */
using GalteVel;

namespace GalraVio
{
    [MenuLocation("Variables group")]
    public class DialogueSystemVariablesGroup : GalteVel.VariablesGroup
    {
        public DialogueSystemVariablesGroup()
        {
        }

        public override bool CanBeAdded(System.Type type)
        {
            return type != typeof(VariablesGroup) && (type == typeof(DialogueStatementsGroup) || base.CanBeAdded(type));
        }
    }
}
