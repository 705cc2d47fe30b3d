/*
 * Relays shots from a HitMaker in the parent hierarchy into a serialized UnityEvent. Scene objects
 * can then react to each shot's origin, direction, distance and secondary flag without referencing
 * the HitMaker. Subscription is deferred until a parent HitMaker can be found.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Profiling;

namespace SFX
{
    [System.Serializable]
    public class ShootingEvent : UnityEvent <Vector3, Vector3, float, bool> { }

    public class HitMakerListener : MonoBehaviour
    {
        [SerializeField]
        private ShootingEvent onShoot;

        public ShootingEvent OnShootEvent
        {
            get { return onShoot; }
        }

        protected virtual void OnEnable()
        {
            StartCoroutine(WaitAndSubscribe());
        }

        /// <summary>
        /// Checks once per frame for a parent HitMaker and keeps polling while none is found. It
        /// subscribes only once one appears.
        /// </summary>
        private IEnumerator WaitAndSubscribe()
        {
            HitMaker hitMaker = null;
            while (hitMaker == null)
            {
                hitMaker = GetComponentInParent<HitMaker>();
                yield return null;
            }

            hitMaker.OnMakeShoot += OnShoot;
        }

        protected virtual void OnDisable()
        {
            // Outside play mode nothing is unsubscribed. In play mode the handler is removed from
            // whichever parent HitMaker is found at this moment.
            if (!Application.isPlaying)
            {
                return;
            }

            var hitMaker = GetComponentInParent<HitMaker>();
            if (hitMaker)
            {
                hitMaker.OnMakeShoot -= OnShoot;
            }
        }

        private void OnShoot(Vector3 origin, Vector3 direction, float distance, bool isSecondary)
        {
            onShoot.Invoke(origin, direction, distance, isSecondary);
        }
    }
}
