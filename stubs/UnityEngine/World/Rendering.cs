// Stand-in for Unity's rendering objects (Renderer family, MeshFilter, Mesh, Material, Shader, textures, Sprite): they hold their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public Shader() { }

        public static Shader Find(string name)
        {
            // Unity's Shader.Find returns null for a name it has no shader for, but this stub
            // always returns a new Shader carrying the given name.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
    }

    public class Mesh : Object
    {
        public Mesh() { }

        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        /// <summary>
        /// In Unity, reading mesh gives the filter its own copy of a shared mesh. Here it returns
        /// the same stored Mesh and creates an empty one only when none is set.
        /// </summary>
        public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// Unity's isVisible means some camera renders the object, while this stub reports enabled
        /// and active in the hierarchy instead.
        /// </summary>
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get { return m_Materials ?? (m_Materials = new Material[0]); } set { m_Materials = value; } }

        // As in Unity, reading material gives this renderer its own copy.
        public Material material
        {
            get
            {
                Material m = sharedMaterial;
                if (m == null || !ownsMaterial)
                {
                    sharedMaterial = m = m == null ? new Material() : new Material(m);
                    ownsMaterial = true;
                }
                return m;
            }
            set { sharedMaterial = value; ownsMaterial = true; }
        }

        /// <summary>
        /// Reading materials in Unity instances every material for this renderer, but here both
        /// getter and setter go straight through to sharedMaterials with no copies.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }

        bool ownsMaterial;

        // A unit box around the transform, or the mesh's bounds when a MeshFilter gives one.
        public Bounds bounds
        {
            get
            {
                Bounds local = new Bounds(Vector3.zero, Vector3.one);
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null && filter.sharedMesh != null)
                    local = filter.sharedMesh.bounds;
                Vector3 h = local.size * 0.5f;
                Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 w = transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                    min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                    max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width = 2;
        [SerializeField] protected int m_Height = 2;

        public Texture() { }

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D() : this(2, 2) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = height;
            this.format = format;
            pixels = new Color[Math.Max(0, width * height)];
        }

        public TextureFormat format { get; private set; }

        Color[] Pixels
        {
            get
            {
                if (pixels == null || pixels.Length != m_Width * m_Height)
                    pixels = new Color[Math.Max(0, m_Width * m_Height)];
                return pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            Color[] p = Pixels;
            if (p.Length == 0) return new Color(0f, 0f, 0f, 0f);
            // Out-of-range coordinates are always clamped to the edge here, while Unity's GetPixel
            // clamps or repeats according to the texture's wrap mode.
            x = Math.Min(Math.Max(x, 0), m_Width - 1);
            y = Math.Min(Math.Max(y, 0), m_Height - 1);
            return p[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Pixels[y * m_Width + x] = color;
        }

        // Nothing is rendered, so reading the screen or a render texture gives black pixels.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public int depth { get; set; }
        public static RenderTexture active { get; set; }

        public void Release() { }
    }

    public class Sprite : Object
    {
        public Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }
}
