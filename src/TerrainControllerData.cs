/*
 * Serialized index TerrainManager uses to locate a sector's grid cell.
 */
using UnityEngine;

public class TerrainControllerData : MonoBehaviour
{
    [SerializeField] int index;

    public int GetIndex()
    {
        return index;
    }
}
