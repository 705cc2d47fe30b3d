// An object the player can look at and use, or click with the developer controller; either raises OnInteraction.
using Localization;
using UnityEngine;
using UnityEngine.Events;

namespace Interactables
{
    /// <summary>
    /// Both entry points invoke the same serialized event. The Player argument of OnUse and
    /// CanInteract is never read.
    /// </summary>
    public class InteractableObject : MonoBehaviour, InteractionObject, IInteractable
    {
        [SerializeField]
        private LocalizedStringBundle m_name;
        [SerializeField]
        private Sprite m_icon;
        [SerializeField]
        private UnityEvent onInteraction;

        public UnityEvent OnInteraction
        {
            get { return onInteraction; }
        }

        public Sprite GetSprite
        {
            get { return m_icon; }
        }

        /// <summary>
        /// The bundle converts implicitly to its current-language text, falling back as
        /// LocalizedStringBundle does. A null bundle gives null.
        /// </summary>
        public string GetName
        {
            get { return m_name; }
        }

        public void OnUse(Player player)
        {
            onInteraction.Invoke();
        }

        public void StartInteraction()
        {
            onInteraction.Invoke();
        }

        /// <summary>
        /// Always true, so interaction is never refused.
        /// </summary>
        public bool CanInteract(Player player)
        {
            return true;
        }
    }
}
