// Watches the VisualSensorDataProviders each frame and raises OnBecomeVisible/OnBecomeInvisible as they enter or leave its view (within range and the view angle around its forward).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Sensors
{
    public class VisualSensor : MonoBehaviour
    {
        [Serializable]
        public class VisualSensorEvent : UnityEvent<VisualSensorDataProvider> { }

        [SerializeField]
        private float range = 20f;
        [SerializeField]
        private float viewAngle = 120f;
        [SerializeField]
        private VisualSensorEvent onBecomeVisible;
        [SerializeField]
        private VisualSensorEvent onBecomeInvisible;

        /// <summary>
        /// Providers reported visible and not yet reported invisible; OnDisable clears it without
        /// events, so on re-enabling, those still in view are reported visible again.
        /// </summary>
        private readonly List<VisualSensorDataProvider> visible = new List<VisualSensorDataProvider>();

        public VisualSensorEvent OnBecomeVisible
        {
            get { return onBecomeVisible; }
        }

        public VisualSensorEvent OnBecomeInvisible
        {
            get { return onBecomeInvisible; }
        }

        private void Update()
        {
            VisualSensorDataProvider[] providers = FindObjectsOfType<VisualSensorDataProvider>();

            // Walks backwards so RemoveAt skips nothing; a provider leaves when it is destroyed,
            // no longer found (FindObjectsOfType returns only active ones) or out of view, and a
            // destroyed one is still passed to listeners, where it compares equal to null.
            for (int i = visible.Count - 1; i >= 0; i--)
            {
                VisualSensorDataProvider provider = visible[i];
                if (provider == null || Array.IndexOf(providers, provider) < 0 || !CanSee(provider))
                {
                    visible.RemoveAt(i);
                    onBecomeInvisible.Invoke(provider);
                }
            }

            for (int i = 0; i < providers.Length; i++)
            {
                VisualSensorDataProvider provider = providers[i];
                // Providers under the same root as the sensor are ignored, so a character never
                // sees itself.
                if (visible.Contains(provider) || provider.transform.root == transform.root || !CanSee(provider))
                    continue;

                visible.Add(provider);
                onBecomeVisible.Invoke(provider);
            }
        }

        private void OnDisable()
        {
            visible.Clear();
        }

        private bool CanSee(VisualSensorDataProvider provider)
        {
            Vector3 toProvider = provider.transform.position - transform.position;
            // Range is a plain distance check with no raycast, so walls don't block sight.
            if (toProvider.magnitude > range)
                return false;

            // Half the angle on each side of forward: with 120, a provider up to 60 degrees off
            // forward is seen; one at the sensor's exact position counts as seen.
            return toProvider == Vector3.zero || Vector3.Angle(transform.forward, toProvider) <= viewAngle * 0.5f;
        }
    }
}
