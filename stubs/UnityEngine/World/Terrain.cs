// Stand-in for Unity's Terrain, TerrainData and SplatPrototype: sizes and layers kept, flat height 0.
namespace UnityEngine
{
    /// <summary>
    /// Terrain types keep sizes and layers but never fill heights or splat weights.
    /// </summary>
    public class SplatPrototype
    {
        public Texture2D texture { get; set; }
    }

    public class TerrainData : Object
    {
        public TerrainData() { }

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public int alphamapWidth { get; set; } = 512;
        public int alphamapHeight { get; set; } = 512;
        public SplatPrototype[] splatPrototypes { get; set; } = new SplatPrototype[0];
        public int alphamapLayers { get { return splatPrototypes.Length; } }

        // Zero weights for the requested area (nothing is painted).
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            return new float[height, width, alphamapLayers];
        }
    }

    public class Terrain : Behaviour
    {
        [SerializeField] TerrainData m_TerrainData;

        public TerrainData terrainData { get { return m_TerrainData; } set { m_TerrainData = value; } }

        public static Terrain activeTerrain
        {
            get
            {
                foreach (Terrain t in Object.FindObjectsOfType<Terrain>())
                    if (t != null && t.isActiveAndEnabled)
                        return t;
                return null;
            }
        }

        public float SampleHeight(Vector3 worldPosition)
        {
            // Always 0 in this stub, unlike Unity, which samples the heightmap.
            return 0f;
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }
    }
}
