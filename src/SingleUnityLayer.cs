/*
 * Serializable holder for one Unity layer index and its bit mask; for example, index 8 gives mask
 * 256.
 */
using UnityEngine;



[System.Serializable]
public class SingleUnityLayer
{
    [SerializeField]
    private int m_LayerIndex;

    public int LayerIndex
    {
        get
        {
            return m_LayerIndex;
        }
    }

    public void Set(int layerIndex)
    {
        // Only layers 1 to 31 are accepted; 0 and out-of-range values are ignored without any
        // message.
        if (layerIndex > 0 && layerIndex < 32)
        {
            m_LayerIndex = layerIndex;
        }
    }

    public int Mask
    {
        get
        {
            return 1 << m_LayerIndex;
        }
    }
}
