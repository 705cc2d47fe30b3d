/*
 * Pools tracer visuals for shots. TracerCreator takes a Tracer from its pool, or instantiates one
 * when the pool is empty, and initialises it for each shot. The Tracer then flies forward until
 * its tail end reaches the shot distance, and hands itself back. Released tracers are parented
 * under the creator, deactivated and pushed onto a list used as a stack, and reuse pops the most
 * recently released one. Init must run before a tracer's Update, since it sets the creator, the
 * heading and the remaining distance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SFX
{
    public class Tracer : MonoBehaviour
    {
        private float remainingDistance;
        private TracerCreator creator;
        private LineRenderer lineRenderer;

        [SerializeField]
        private bool changeLineRenderer = true;
        [SerializeField]
        private float lenght = 1;
        [SerializeField]
        private float moveSpeed = 3f;
        [SerializeField]
        private float lifeTime = 2f;

        /// <summary>
        /// Unparents the tracer so it moves in world space and aims it at the hit point. It then
        /// tilts the heading by up to randomAngle degrees around its right axis and rolls that tilt
        /// by a random angle around the aim axis, which spreads tracers inside a cone.
        /// </summary>
        public void Init(TracerCreator inCreator, Vector3 origin, Vector3 direction, float distance, float randomAngle)
        {
            gameObject.SetActive(true);
            transform.SetParent(null);

            creator = inCreator;
            if (lineRenderer == null && changeLineRenderer)
            {
                lineRenderer = GetComponent<LineRenderer>();
            }

            transform.position = origin;
            transform.LookAt(origin + direction * distance);
            
            var angle = Quaternion.AngleAxis(Random.Range(0f, 360), transform.forward) 
                * Quaternion.AngleAxis(Random.Range(-randomAngle, randomAngle), transform.right);
            transform.rotation = angle * transform.rotation;

            if (lineRenderer && changeLineRenderer)
            {
                lineRenderer.SetPosition(0, Vector3.zero);
                lineRenderer.SetPosition(1, Vector3.forward * lenght);
            }

            remainingDistance = distance;
        }

        private void Release()
        {
            if (creator)
            {
                creator.ReleaseTracer(this);
            }
        }

        private void Update()
        {
            var delta = moveSpeed * Time.deltaTime;
            transform.position += transform.forward * delta;

            remainingDistance -= delta;
            // Release happens once the remaining distance is no more than the tracer length. With
            // distance 10 and length 1, that is after 9 units of travel.
            if(remainingDistance - lenght <= 0)
            {
                Release();
            }
        }
    }

    public class TracerCreator : MonoBehaviour
    {
        [SerializeField]
        private GameObject tracerPrefab;
        [SerializeField]
        private float randomAngle = 10f;

        List<Tracer> tracersPool = new List<Tracer>();

        /// <summary>
        /// The tracer becomes reusable by the next CreateTracer call.
        /// </summary>
        public void ReleaseTracer(Tracer tracer)
        {
            tracer.transform.SetParent(transform);
            tracersPool.Add(tracer);
            tracer.gameObject.SetActive(false);
        }

        public void CreateTracer(Vector3 origin, Vector3 direction, float distance, bool isSecondary)
        {
            if (tracerPrefab == null)
            {
                return;
            }

            Tracer tracer = null;

            if (tracersPool.Count == 0)
            {
                // A new instance appears at the shot origin for secondary shots and at the
                // creator's position otherwise. The prefab must carry a Tracer component.
                var tracerObject = Instantiate(tracerPrefab, isSecondary ? origin : transform.position, transform.rotation);
                tracer = tracerObject.GetComponent<Tracer>();
            }
            else
            {
                tracer = tracersPool[tracersPool.Count - 1];
                tracersPool.RemoveAt(tracersPool.Count - 1);
            }

            // Secondary shots start at their own origin, and others start from the creator's
            // position.
            tracer.Init(this, isSecondary ? origin : transform.position, direction, distance, randomAngle);
        }

    }
}
