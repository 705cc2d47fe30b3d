/*
 * Chooses footstep sounds per surface. GetClip finds a SurfaceType either by index or by the
 * texture underfoot, and returns one of its clips with a pitch scaled by time scale and speed.
 * GetTerrainTextureId gives the strongest terrain texture layer at a world position, or -1 when
 * the terrain has no data.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = System.Object;


public class FootStepManager : Singleton<FootStepManager>
{
    [System.Serializable]
    public class SurfaceType
    {
        public Vector2 RandomPitch = new Vector2(1.0f, 1.5f);
        public bool Foldout = true;
        public bool SoundsFoldout = true;
        public bool TexturesFoldout = true;
        public string SurfaceName = string.Empty;
        public List<AudioClip> Sounds = new List<AudioClip>();
        public List<Texture> Textures = new List<Texture>();
    }

    [SerializeField]
    public AnimationCurve pitchScalerOverSpeed = AnimationCurve.Linear(0.0f, 1.0f, 10.0f, 3.0f);
    public List<SurfaceType> surfaceTypes = new List<SurfaceType>();

    /// <summary>
    /// A non-negative id indexes surfaceTypes directly and must be below its count; with a negative
    /// id, the texture decides. If nothing is found, or the surface has no clips, the result is
    /// null with pitch 0.
    /// </summary>
    public AudioClip GetClip(int id, Texture texture, float speed, out float pitch)
    {
        if (id > -1)
        {

            // For example, a random factor of 1.2, timeScale 1 and the default curve at speed 5
            // (halfway from 1 to 3, so 2) give a pitch of 2.4.
            pitch = Random.Range(surfaceTypes[id].RandomPitch.x, surfaceTypes[id].RandomPitch.y) * Time.timeScale * pitchScalerOverSpeed.Evaluate(speed);

            if (surfaceTypes[id].Sounds.Count > 1)
            {
                // Slot 0 holds the clip played last. The pick comes only from 1..Count-1 and is
                // then swapped into slot 0, so the same clip never plays twice in a row. With
                // [A,B,C], picking 2 returns C and leaves [C,B,A].
                int index = Random.Range(1, surfaceTypes[id].Sounds.Count);
                AudioClip audioClip = surfaceTypes[id].Sounds[index];
                surfaceTypes[id].Sounds[index] = surfaceTypes[id].Sounds[0];
                surfaceTypes[id].Sounds[0] = audioClip;
                return audioClip;
            }
            else if (surfaceTypes[id].Sounds.Count > 0)
            {
                return surfaceTypes[id].Sounds[0];
            }
        }
        else if (texture != null)
        {
            // The first surface that lists the texture and has at least one clip wins; a matching
            // surface with no clips lets the search continue.
            for (int i = 0; i < surfaceTypes.Count; i++)
            {
                for (int j = 0; j < surfaceTypes[i].Textures.Count; j++)
                {
                    if (texture == surfaceTypes[i].Textures[j])
                    {

                        pitch = Random.Range(surfaceTypes[i].RandomPitch.x, surfaceTypes[i].RandomPitch.y) * Time.timeScale * pitchScalerOverSpeed.Evaluate(speed);

                        if (surfaceTypes[i].Sounds.Count > 1)
                        {
                            int index = Random.Range(1, surfaceTypes[i].Sounds.Count);
                            AudioClip audioClip = surfaceTypes[i].Sounds[index];
                            surfaceTypes[i].Sounds[index] = surfaceTypes[i].Sounds[0];
                            surfaceTypes[i].Sounds[0] = audioClip;
                            return audioClip;
                        }
                        else if (surfaceTypes[i].Sounds.Count > 0)
                        {
                            return surfaceTypes[i].Sounds[0];
                        }
                    }
                }
            }
        }

        pitch = 0;
        return null;
    }

    public static int GetTerrainTextureId(Vector3 position, Terrain terrain)
    {

        TerrainData terrainData = terrain.terrainData;
        Vector3 terrainPositoin = terrain.transform.position;

        if (terrainData != null)
        {
            // Converts a world position to an alphamap cell; a terrain at x 0 with size 100 and
            // alphamap width 512, and a position at x 25, give (25/100)*512 = 128. The position
            // should lie over the terrain so the cell falls inside the alphamap.
            int xMap = (int)(((position.x - terrainPositoin.x) / terrainData.size.x) * terrainData.alphamapWidth);
            int zMap = (int)(((position.z - terrainPositoin.z) / terrainData.size.z) * terrainData.alphamapHeight);

            float[,,] mapData = terrainData.GetAlphamaps(xMap, zMap, 1, 1);

            float[] mapResult = new float[mapData.GetUpperBound(2) + 1];
            for (int i = 0; i < mapResult.Length; i++)
            {
                mapResult[i] = mapData[0, 0, i];
            }

            float maxPower = 0;
            int index = 0;

            for (int i = 0; i < mapResult.Length; i++)
            {
                // The strict comparison keeps the first layer on ties, and a cell whose weights
                // are all zero returns layer 0.
                if (mapResult[i] > maxPower)
                {
                    index = i;
                    maxPower = mapResult[i];
                }
            }

            return index;

        }

        return -1;
    }
}
