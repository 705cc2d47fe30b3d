/*
 * Grid cell with an occupied flag and a position whose y the constructor stores negated.
 */
using UnityEngine;

[System.Serializable]
public struct Cell
{
    public Vector2 position;
    public bool full;

    public Cell(float x, float y, bool full)
    {
        position = new Vector2(x, -y);
        this.full = full;
    }
}
