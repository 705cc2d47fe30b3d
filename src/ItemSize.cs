/// <summary>
/// Value type for an item's grid footprint in columns and rows, with field-wise equality and
/// hashing.
/// </summary>
[System.Serializable]
public struct ItemSize
{
    public int column, row; //row== Height, column == Width;

    /// <summary>
    /// Takes row before column, the reverse of the field declaration order.
    /// </summary>
    public ItemSize(int row, int column)
    {
        this.column = column;
        this.row = row;
    }

    public static ItemSize Zero = new ItemSize(0, 0);

    public override string ToString()
    {
        return "Column :" + this.column + " Row: " + this.row;
    }

    public override bool Equals(object obj)
    {
        if (obj is ItemSize)
        {
            ItemSize itemSize = (ItemSize)obj;
            return this.column == itemSize.column && this.row == itemSize.row;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Combines with 17 and 23: column 2, row 3 gives (17 × 23 + 2) × 23 + 3 = 9042.
        int hash = 17;
        hash = hash * 23 + this.column.GetHashCode();
        hash = hash * 23 + this.row.GetHashCode();
        return hash;
    }

    public static bool operator ==(ItemSize x, ItemSize y)
    {
        return x.column == y.column && x.row == y.row;
    }

    public static bool operator !=(ItemSize x, ItemSize y)
    {
        return x.column != y.column || x.row != y.row;
    }
}
