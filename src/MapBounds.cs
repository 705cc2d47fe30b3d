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
            if(calculated)
                return currentMapBounds;

            var meshRenderers = FindObjectsOfType<MeshRenderer>();
            for(int i = 0; i < meshRenderers.Length; i++)
            {
                if (meshRenderers[i].gameObject.isStatic)
                    currentMapBounds.Encapsulate(meshRenderers[i].bounds);
            }
            calculated = true;
            return currentMapBounds;
        }
    }
}
