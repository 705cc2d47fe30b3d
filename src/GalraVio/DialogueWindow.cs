/*
 * Base for dialogue windows. Each enabled window registers with DialogueWindowsManager when one
 * exists, and unregisters when destroyed. When the game-exit event fires, the window destroys its
 * whole root object. Subclasses supply show/hide events, visibility and clearing. Overrides of
 * OnEnable, Start or OnDestroy must call the base to keep this bookkeeping.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GalraVio
{
    /// <summary>
    /// Basic component for all windows in dialogue system.
    /// </summary>
    public abstract class DialogueWindow : MonoBehaviour
    {
        #region Abstract properties.

        public abstract UnityEvent OnShow { get; }
        public abstract UnityEvent OnHide { get; }

        #endregion

        #region Virtual methods.

        protected virtual void OnEnable()
        {
            DialogueWindowsManager manager = DialogueWindowsManager.Instance;
            if (manager)
            {
                manager.RegisterDialogueWindow(this);
            }
        }

        protected virtual void Start()
        {
            EventManager.Instance.OnGameExit += DestroyWindow;
        }

        private void DestroyWindow()
        {
            Destroy(transform.root.gameObject);
        }

        protected virtual void OnDestroy()
        {
            DialogueWindowsManager manager = DialogueWindowsManager.Instance;
            if (manager)
            {
                manager.UnregisterWindow(this);
            }
            // The null check lets destruction go ahead when no EventManager instance is available.
            if (EventManager.Instance != null)
            {
                EventManager.Instance.OnGameExit -= DestroyWindow;
            }
        }

        #endregion

        #region Abstract methods.

        public abstract bool IsVisible { get; set; }
        public abstract void Clear();

        #endregion
    }
}
