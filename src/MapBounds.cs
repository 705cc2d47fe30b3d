/*
 * Finds the scene's MapBounds instance on first use and, on first access to Bounds, merges the
 * renderer bounds of every static MeshRenderer into one box, which is then cached for the
 * component's lifetime.
 */
using UnityEngine;

public class MapBounds : MonoBehaviour
{
    private static MapBounds bounds;

    public static MapBounds Instance
    {
        get
        {
            if (bounds == null)
                bounds = FindObjectOfType<MapBounds>();
            return bounds;
        }
    }

    private bool calculated = false;

    private Bounds currentMapBounds;

    public Bounds Bounds
    {
        get
        {
            // Computed once; renderers added or moved afterwards are not reflected.
            if(calculated)
                return currentMapBounds;

            var meshRenderers = FindObjectsOfType<MeshRenderer>();
            for(int i = 0; i < meshRenderers.Length; i++)
            {
                if (meshRenderers[i].gameObject.isStatic)
                {
                    // The first static renderer starts the bounds, so the origin is not taken in.
                    if (calculated)
                        currentMapBounds.Encapsulate(meshRenderers[i].bounds);
                    else
                        currentMapBounds = meshRenderers[i].bounds;
                    calculated = true;
                }
            }
            // Set even when no static renderer exists, in which case zero-size bounds at the
            // origin are returned.
            calculated = true;
            return currentMapBounds;
        }
    }
}
