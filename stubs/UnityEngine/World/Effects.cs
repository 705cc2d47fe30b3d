// Stand-in for Unity's visual effects (ParticleSystem, LineRenderer, LensFlare, LODGroup, Gizmos): state kept, nothing drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] bool m_PlayOnAwake = true;

        bool playing;
        bool started;

        // Like Unity's playOnAwake: a system that was never told otherwise counts as playing.
        public bool isPlaying { get { return started ? playing : m_PlayOnAwake; } }
        public int particleCount { get; private set; }

        public void Play(bool withChildren = true)
        {
            ForEach(withChildren, p => { p.started = true; p.playing = true; });
        }

        public void Stop(bool withChildren = true)
        {
            ForEach(withChildren, p => { p.started = true; p.playing = false; });
        }

        public void Clear(bool withChildren = true)
        {
            ForEach(withChildren, p => p.particleCount = 0);
        }

        /// <summary>
        /// Only adds to particleCount, which nothing but Clear lowers. In Unity, particles also die
        /// when their lifetime ends, and the count drops with them.
        /// </summary>
        public void Emit(int count)
        {
            particleCount += count;
        }

        void ForEach(bool withChildren, System.Action<ParticleSystem> action)
        {
            if (!withChildren)
            {
                action(this);
                return;
            }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                action(p);
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[2];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }
    }

    public class LensFlare : Behaviour { }

    public class LODGroup : Component
    {
        // -1: automatic selection; otherwise the forced LOD index.
        public int forcedLOD { get; private set; } = -1;

        public void ForceLOD(int index)
        {
            forcedLOD = index;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
