/*
 * Variable, listed in the menu under "Dialogue system/Window type reference", that holds a
 * serialized DialogueWindowTypeReference and exposes it read-only.
 */
using UnityEngine;
using GalteVel;

namespace GalraVio
{
    [MenuLocation("Dialogue system/Window type reference")]
    public class DialogueWindowTypeReferenceVariable : Variable
    {
        [SerializeField]
        private DialogueWindowTypeReference reference;

        public DialogueWindowTypeReference Reference {
            get
            {
                return reference;
            }
        }
    }
}
