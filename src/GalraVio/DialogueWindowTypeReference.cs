/*
 * Type reference that accepts only types deriving from DialogueWindow, not DialogueWindow itself.
 */
namespace GalraVio
{
    [System.Serializable]
    public class DialogueWindowTypeReference : GalteVel.TypeReference
    {
        public DialogueWindowTypeReference()
        {
        }

        public override bool IsAllowedType(System.Type type)
        {
            return type.IsSubclassOf(typeof(DialogueWindow));
        }
    }
}
