/*
 * Maps a graphics level to a list of UnityEvent<bool> entries, one per level: changing the level
 * sends false to every entry and then true to the entry at the clamped level. QualityManager calls
 * ChangeQuality on all handlers when the level changes, and each handler applies the stored level
 * when enabled. It also runs in edit mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace QualityManagment
{
    [Serializable]
    public class QualityLevelEvent : UnityEvent<bool>
    { }

    [Serializable]
    public class QualityLevelChangeHandler
    {
        [SerializeField]
        private QualityLevelEvent onChanged;

        public QualityLevelEvent OnChanged
        {
            get
            {
                return onChanged;
            }
        }
    }

    [ExecuteInEditMode]
    public class QualityChangeHandler : MonoBehaviour
    {
        [SerializeField]
        private List<QualityLevelChangeHandler> onQualityChanged = new List<QualityLevelChangeHandler>();

        private void OnValidate()
        {
            for (int i = 0; i < onQualityChanged.Count; i++)
            {
                var handler = onQualityChanged[i].OnChanged;
                for (int c = 0; c < handler.GetPersistentEventCount(); c++)
                {
                    // Makes every persistent listener fire in the editor too, so level switches
                    // take effect outside play mode.
                    handler.SetPersistentListenerState(c, UnityEventCallState.EditorAndRuntime);
                }
            }
        }

        public void ChangeQuality(int level)
        {
            if (onQualityChanged.Count == 0)
                return;

            for (int i = 0; i < onQualityChanged.Count; i++)
            {
                if (onQualityChanged[i] == null)
                    continue;

                onQualityChanged[i].OnChanged.Invoke(false);
            }
            // Out-of-range levels fall back to the ends: with 3 entries, level 5 enables index 2
            // and a negative level enables index 0.
            level = Mathf.Clamp(level, 0, onQualityChanged.Count - 1);
            var component = onQualityChanged[level];
            if (component != null)
                component.OnChanged.Invoke(true);
        }

        private void OnEnable()
        {
            ChangeQuality(QualityManager.GraphicsLevel);
        }
    }
}
