// Stand-in for Unity 5's navigation (NavMeshAgent, NavMesh, NavMeshHit in namespace UnityEngine): paths are kept, nothing walks them.
namespace UnityEngine
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // The whole world counts as walkable: the nearest point is the point itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        [SerializeField] float m_Speed = 3.5f;
        [SerializeField] float m_StoppingDistance;

        Vector3 target;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float stoppingDistance { get { return m_StoppingDistance; } set { m_StoppingDistance = value; } }
        public Vector3 velocity { get; set; }
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }

        public Vector3 destination
        {
            get { return hasPath ? target : transform.position; }
            set { SetDestination(value); }
        }

        /// <summary>
        /// Straight-line distance to the target. Unity measures along the computed path, which can
        /// be longer around obstacles.
        /// </summary>
        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, target) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPath = false;
            velocity = Vector3.zero;
            return true;
        }

        public void Stop()
        {
            isStopped = true;
            velocity = Vector3.zero;
        }

        public void Resume()
        {
            isStopped = false;
        }
    }
}
