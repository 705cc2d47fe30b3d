/*
 * Inspector data for a weapon sight: its kind, the scope overlay sprite, how many zoom steps it
 * offers, and a field-of-view offset that StartZoom exposes.
 */
using UnityEngine;

public class GunSight : MonoBehaviour
{
    public enum TYPE
    {
        None,
        Sniper,
        ReflexSight
    }
    [SerializeField]
    private Sprite scopeView;
    [SerializeField]
    private TYPE type;
    [Range(1, 3)]
    [SerializeField]
    private int zoomStepCount = 1;
    /// <summary>
    /// The slider runs between -1 and -14, so the offset is negative within that range; the default
    /// is -5.
    /// </summary>
    [Range(-1, -14)]
    [SerializeField]
    private float fovOffset = -5;

    public float StartZoom
    {
        get
        {
            return fovOffset;
        }
    }

    public TYPE Type
    {
        get
        {
            return type;
        }
    }

    public int ZoomStepCount
    {
        get
        {
            return zoomStepCount;
        }
    }

    public Sprite ScopeView
    {
        get
        {
            return scopeView;
        }
    }
}
