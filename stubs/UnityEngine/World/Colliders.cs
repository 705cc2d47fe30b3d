// Stand-in for Unity's colliders (Collider, Box/Sphere/Capsule/Mesh/Terrain colliders, CharacterController): shapes whose world bounds answer physics queries.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public Bounds bounds { get { return WorldBounds(); } }

        // World AABB of the shape; the base shape is a unit box around the transform.
        internal virtual Bounds WorldBounds()
        {
            return BoxBounds(Vector3.zero, Vector3.one);
        }

        internal Bounds BoxBounds(Vector3 localCenter, Vector3 localSize)
        {
            Vector3 h = localSize * 0.5f;
            Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = localCenter + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
                Vector3 w = transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        internal float MaxScale()
        {
            Vector3 s = transform.lossyScale;
            return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        internal Bounds CapsuleBounds(Vector3 localCenter, float radius, float height, int direction)
        {
            Vector3 size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
            float len = Math.Max(height, radius * 2f);
            if (direction == 0) size.x = len; else if (direction == 2) size.z = len; else size.y = len;
            return BoxBounds(localCenter, size);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds WorldBounds()
        {
            return BoxBounds(m_Center, m_Size);
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Bounds WorldBounds()
        {
            float r = m_Radius * MaxScale();
            return new Bounds(transform.TransformPoint(m_Center), new Vector3(r * 2f, r * 2f, r * 2f));
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public int direction { get { return m_Direction; } set { m_Direction = value; } }

        internal override Bounds WorldBounds()
        {
            return CapsuleBounds(m_Center, m_Radius, m_Height, m_Direction);
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] bool m_Convex;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public bool convex { get { return m_Convex; } set { m_Convex = value; } }

        internal override Bounds WorldBounds()
        {
            if (m_Mesh != null)
                return BoxBounds(m_Mesh.bounds.center, m_Mesh.bounds.size);
            return base.WorldBounds();
        }
    }

    public class TerrainCollider : Collider
    {
        [SerializeField] TerrainData m_TerrainData;

        public TerrainData terrainData { get { return m_TerrainData; } set { m_TerrainData = value; } }

        internal override Bounds WorldBounds()
        {
            TerrainData data = m_TerrainData;
            if (data == null)
            {
                Terrain terrain = GetComponent<Terrain>();
                if (terrain != null)
                    data = terrain.terrainData;
            }
            if (data != null)
            {
                Vector3 size = data.size;
                Vector3 min = transform.position;
                return new Bounds(min + size * 0.5f, size);
            }
            return base.WorldBounds();
        }
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }

    public class CharacterController : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }

        // Set by the host or Move; Move has no ground to find, so it keeps the last value.
        public bool isGrounded { get; set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        // Moves the transform by motion (no collision resolution); velocity is motion over the frame time.
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position = transform.position + motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            // Below comes only from the kept isGrounded flag. In Unity, the flags report the
            // sides, top or bottom that the move actually touched.
            collisionFlags = isGrounded ? CollisionFlags.Below : CollisionFlags.None;
            return collisionFlags;
        }

        internal override Bounds WorldBounds()
        {
            return CapsuleBounds(m_Center, m_Radius, m_Height, 1);
        }
    }
}
