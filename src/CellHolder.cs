/*
 * Lays out inventory icons on a grid of square cells sized from this RectTransform's width,
 * packing each item first-fit into a free block and growing the grid downward when nothing fits.
 * Cell occupancy lives in holder, which CreateGrid builds in Start and ExpandGrid replaces;
 * GetPosition, CheckSize and the SetCell methods read and mark it. Items enter through CreateItem
 * or AddIcon, free their cells through MoveIcon during a drag, and are re-packed in list order by
 * UpdateItemsPosition. Each assignment through the TotalWeight setter raises OnUpdateWeight, and a
 * separate backlight list tracks highlight images.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class CellHolder : MonoBehaviour
{
    /// <summary>
    /// Optional material for the background cell images; when unassigned they keep the Image
    /// default material.
    /// </summary>
    [SerializeField]
    private Material cellMaterial;

    private int column = 0;
    private int row = 0;
    /// <summary>
    /// Rows added per ExpandGrid call; it is set once to the starting row count, so each expansion
    /// grows the grid by that same amount, e.g. 16, then 32, then 48 rows.
    /// </summary>
    private int rowExpand = 0;
    /// <summary>
    /// Stamped onto the item of every icon placed through AddIcon or SetItemPosition.
    /// </summary>
    public WearState holderWear;

    /// <summary>
    /// Row and column where GetPosition begins its scan.
    /// </summary>
    private ItemSize startIndex = ItemSize.Zero;

    private RectTransform rect;
    /// <summary>
    /// Occupancy grid indexed [row, column]; a cell's full flag is set while an item covers it.
    /// </summary>
    private Cell[,] holder;

    private float cellSize = 0;
    private float totalWeight = 0;
    public Action OnUpdateWeight = null;

    /// <summary>
    /// Top-left anchors shared by the cell images and placed icons, so every anchoredPosition is
    /// measured from the holder's top-left corner.
    /// </summary>
    private Vector2 anchorMin = new Vector2(0, 1);
    private Vector2 anchorMax = new Vector2(0, 1);

    public List<IconItem> icons = new List<IconItem>();
    /// <summary>
    /// Highlight images created by ChangeItemBacklight; disabling any highlight destroys all of
    /// them at once.
    /// </summary>
    private List<Transform> backlight = new List<Transform>();
    public Color itemBacklight;
    public Color innerBacklight;

    public float TotalWeight
    {
        get { return totalWeight; }
        private set
        {
            totalWeight = value;
            SendUpdatedWeight();
        }
    }

    /// <summary>
    /// Rebuilds the total from the icons list, writing the field directly so listeners are notified
    /// once at the end instead of once per icon.
    /// </summary>
    public void RecalculateWeight()
    {
        totalWeight = 0;
        foreach (IconItem icon in icons)
        {
            totalWeight += icon.Item.TotalWeight;
        }
        SendUpdatedWeight();
    }

    private void SendUpdatedWeight()
    {
        if (OnUpdateWeight != null)
        {
            OnUpdateWeight();
        }
    }

    void Start()
    {
        rect = (RectTransform)transform;
        CreateGrid();
    }

    /// <summary>
    /// Column count comes from Config.maxIconSizeX and cell size from the width; row count is twice
    /// the number of cells that fit the current height. For a 300 by 400 rect with 6 columns,
    /// cellSize is 50, 400 / 50 rounds to 8, and row becomes 16. rowExpand keeps that value for
    /// later growth.
    /// </summary>
    void CreateGrid()
    {
        column = Config.maxIconSizeX;
        cellSize = rect.rect.width / column;

        rowExpand = row = Mathf.RoundToInt(rect.rect.height / cellSize) * 2;

        holder = new Cell[row, column];
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < column; j++)
            {
                holder[i, j] = new Cell(j * cellSize, i * cellSize, false);
            }
        }
        // Height is set from the bottom-right cell's y, negated, plus one cellSize; it must run
        // after the array is filled because it reads the last cell.
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -holder[row - 1, column - 1].position.y + cellSize);

        foreach (Cell cell in holder)
        {
            GameObject newGO = new GameObject("image " + cell.position.x + "_" + cell.position.y);
            RectTransform rectTransform = newGO.AddComponent<RectTransform>();
            newGO.transform.SetParent(transform, false);
            // Moving each cell image to the front of the sibling order keeps it drawn under the
            // icons, which are placed last.
            newGO.transform.SetAsFirstSibling();

            rectTransform.anchorMin = anchorMin;
            rectTransform.anchorMax = anchorMax;
            rectTransform.anchoredPosition = cell.position;
            rectTransform.sizeDelta = new Vector2(cellSize, cellSize);
            // A top-left pivot makes anchoredPosition the cell's top-left corner, the same point
            // GetPosition hands back for placing icons.
            rectTransform.pivot = new Vector2(0, 1);

            Image image = newGO.AddComponent<Image>();
            if (cellMaterial != null)
                image.material = cellMaterial;

            // Background cells ignore raycasts so pointer events reach the icons above them.
            image.raycastTarget = false;

        }
    }

    /// <summary>
    /// Clears occupancy only; the row count and the cell images added by earlier expansions stay.
    /// </summary>
    void ResetGrid()
    {
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < column; j++)
            {
                holder[i, j].full = false;
            }
        }
    }

    /// <summary>
    /// Builds a larger array, copies the old full flags into the same indices, creates images only
    /// for the new rows, then swaps arrays and resizes. The old array must still be in holder while
    /// copying, since its lengths bound the copy and mark where the new rows begin.
    /// </summary>
    void ExpandGrid()
    {
        row += rowExpand;
        Cell[,] newHolder = new Cell[row, column];
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < column; j++)
            {
                newHolder[i, j] = new Cell(j * cellSize, i * cellSize, false);
            }
        }

        for (int i = 0; i < holder.GetLength(0); i++)
        {
            for (int j = 0; j < holder.GetLength(1); j++)
            {
                newHolder[i, j].full = holder[i, j].full;
            }
        }

        for (int i = holder.GetLength(0); i < newHolder.GetLength(0); i++)
        {
            for (int j = 0; j < newHolder.GetLength(1); j++)
            {
                GameObject newGO = new GameObject("image " + newHolder[i, j].position.x + "_" + newHolder[i, j].position.y);
                RectTransform rectTransform = newGO.AddComponent<RectTransform>();
                newGO.transform.SetParent(transform, false);
                newGO.transform.SetAsFirstSibling();

                rectTransform.anchorMin = anchorMin;
                rectTransform.anchorMax = anchorMax;
                rectTransform.anchoredPosition = newHolder[i, j].position;
                rectTransform.sizeDelta = new Vector2(cellSize, cellSize);
                rectTransform.pivot = new Vector2(0, 1);

                Image image = newGO.AddComponent<Image>();
                if (cellMaterial != null)
                    image.material = cellMaterial;

                image.raycastTarget = false;
            }
        }
        holder = newHolder;
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -holder[row - 1, column - 1].position.y + cellSize);
    }

    /// <summary>
    /// Player-worn weapons get no highlight. Enabling adds one itemBacklight-coloured image
    /// matching the icon's size and position, inserted at a sibling index equal to the icon's
    /// column plus row so it sits among the cell images; disabling destroys every tracked
    /// highlight, not only this item's.
    /// </summary>
    public void ChangeItemBacklight(IconItem item, bool enable)
    {
        if (item.Item.wearState == WearState.Player && item.Item is WeaponItem) return;

        if (enable)
        {
            GameObject newGo = new GameObject("background");
            RectTransform newRect = newGo.AddComponent<RectTransform>();
            newGo.transform.SetParent(transform, false);
            newGo.transform.SetSiblingIndex((int)(item.position.column + item.position.row));
            RectTransform itemRect = (RectTransform)item.transform;
            newRect.anchorMin = newRect.anchorMax = new Vector2(0, 1);
            newRect.pivot = new Vector2(0.5f, 0.5f);
            newRect.anchoredPosition = itemRect.anchoredPosition;
            newRect.sizeDelta = itemRect.sizeDelta;
            Image backImage = newGo.AddComponent<Image>();
            backImage.color = itemBacklight;

            backlight.Add(newGo.transform);
        }
        else
        {
            foreach (Transform background in backlight)
            {
                GameObject.Destroy(background.gameObject);
            }
            backlight.Clear();
        }
    }

    /// <summary>
    /// Works like the IconItem overload but for every icon whose item equals the given one, using
    /// innerBacklight. The disable branch runs inside the loop, so highlights are cleared only when
    /// at least one matching icon is not a player-worn weapon.
    /// </summary>
    public void ChangeItemBacklight(BaseItem item, bool enable)
    {
        List<IconItem> items = icons.FindAll((i) => i.Item.Equals(item));
        if (items != null)
        {            
            for (int k = 0; k < items.Count; k++)
            {
                if (items[k].Item.wearState == WearState.Player && items[k].Item is WeaponItem) continue;

                if (enable)
                {
                    GameObject newGo = new GameObject("background");
                    RectTransform newRect = newGo.AddComponent<RectTransform>();
                    newGo.transform.SetParent(transform, false);
                    newGo.transform.SetSiblingIndex((int)(items[k].position.column + items[k].position.row));
                    RectTransform itemRect = (RectTransform)items[k].transform;
                    newRect.anchorMin = newRect.anchorMax = new Vector2(0, 1);
                    newRect.pivot = new Vector2(0.5f, 0.5f);
                    newRect.anchoredPosition = itemRect.anchoredPosition;
                    newRect.sizeDelta = itemRect.sizeDelta;
                    Image backImage = newGo.AddComponent<Image>();
                    backImage.color = innerBacklight;

                    backlight.Add(newGo.transform);
                }
                else
                {
                    foreach (Transform background in backlight)
                    {
                        GameObject.Destroy(background.gameObject);
                    }
                    backlight.Clear();
                }
            }
        }
    }

    /// <summary>
    /// 首次创建某件物品
    /// </summary>
    public IconItem CreateItem(BaseItem item, bool countWeight = true)
    {
        // A stackable item equal to one already held is merged: its Count is added to the existing
        // item and the existing icon is returned, so no new icon or cells are used.
        if (item is StackableItem)
        {
            IconItem ic = icons.Find(icon => icon.Item.Equals(item));
            if (ic != null)
            {
                ic.Item.Count += item.Count;
                // With countWeight false the item is taken in without changing TotalWeight or
                // firing OnUpdateWeight.
                if (countWeight)
                    TotalWeight += item.TotalWeight;
                return ic;
            }

            // New icons come from ObjectManager by IconPath; when that yields null the method
            // falls through and returns null without touching weight or cells.
            GameObject go = ObjectManager.Instance.GetObject(item.IconPath);

            if (go != null)
            {
                IconItem icon = go.GetComponent<IconItem>();
                icon.Initialize(item);
                SetItemPosition(icon);
                icons.Add(icon);
                if (countWeight)
                    TotalWeight += item.TotalWeight;

                return icon;
            }
        }
        else
        {
            GameObject go = ObjectManager.Instance.GetObject(item.IconPath);

            if (go != null)
            {
                IconItem icon = go.GetComponent<IconItem>();
                icon.Initialize(item);
                SetItemPosition(icon);
                icons.Add(icon);
                if (countWeight)
                    TotalWeight += item.TotalWeight;

                return icon;
            }
        }

        return null;
    }

    /// <summary>
    /// 增加物品
    /// </summary>
    public BaseItem AddIcon(IconItem icon, int count, bool countWeight)
    {
        // Weight is added from the dragged icon's own item before any merge, so it counts even
        // when the icon is then folded into an existing stack.
        icon.Item.wearState = holderWear;
        if (countWeight)
            TotalWeight += icon.Item.TotalWeight;
        if (icon.Item is StackableItem)
        {
            IconItem ic = icons.Find(i => i.Item.Equals(icon.Item));
            if (ic != null)
            {
                // Merging adds the count argument rather than the dragged item's Count, then
                // destroys the dragged icon; the returned item is the existing stack's.
                ic.Item.Count += count;
                GameObject.Destroy(icon.gameObject);
                return ic.Item;
            }
            else
            {
                SetItemPosition(icon);
                icons.Add(icon);
            }
        }
        else
        {
            SetItemPosition(icon);
            icons.Add(icon);
        }

        return icon.Item;
    }

    /// <summary>
    /// 在某个UI物体开始拖动时调用，仅获取，并不从holder中删除
    /// </summary>
    public void MoveIcon(IconItem icon, bool countWeight)
    {
        // Subtracting weight and freeing cells relies on icon.position and IconSize still matching
        // the block marked when the icon was placed.
        if (countWeight)
            TotalWeight -= icon.Item.TotalWeight;
        SetCellEmpty(icon.position, icon.Item.IconSize);
    }

    /// <summary>
    /// Forgets all icons without destroying their objects, resets occupancy and sets TotalWeight to
    /// zero, which raises OnUpdateWeight.
    /// </summary>
    public void Clear()
    {
        icons.Clear();
        ResetGrid();
        TotalWeight = 0;
    }

    /// <summary>
    /// Like Clear, but destroys each icon's GameObject first.
    /// </summary>
    public void DestroyItems()
    {
        foreach (IconItem item in icons)
        {
            GameObject.Destroy(item.gameObject);
        }
        icons.Clear();
        ResetGrid();
        TotalWeight = 0;
    }

    /// <summary>
    /// Re-packs every icon from an empty grid in list order, so earlier icons take the top-left
    /// free spaces.
    /// </summary>
    public void UpdateItemsPosition()
    {
        ResetGrid();
        foreach (IconItem icon in icons)
        {
            // Player-worn items without the QuickSelect flag are skipped: their transforms are not
            // moved and they take no cells.
            if (icon.Item.wearState == WearState.Player && !icon.Item.WearType.HasFlag(WearTypes.QuickSelect)) continue;

            icon.transform.SetParent(transform, false);
            // Icons go to the end of the sibling order so they draw above the cell images and
            // highlights.
            icon.transform.SetAsLastSibling();
            RectTransform rectTransform = (RectTransform)icon.transform;

            rectTransform.sizeDelta = new Vector2(icon.Item.IconSize.column * cellSize, icon.Item.IconSize.row * cellSize);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMin = anchorMin;
            rectTransform.anchorMax = anchorMax;
            Vector2 position;
            ItemSize index;
            // When no block fits, the grid grows once and the search is retried; if the item still
            // cannot fit, such as one wider than the column count, position and index stay zero.
            if (!GetPosition(icon.Item.IconSize, out position, out index))
            {
                ExpandGrid();
                GetPosition(icon.Item.IconSize, out position, out index);
            }
            // position is the cell's top-left corner but the pivot is centred, so the icon shifts
            // half its width right and half its height down. With cellSize 50, a 2-column by 3-row
            // item found at a cell positioned (50, -100) has sizeDelta (100, 150) and lands at
            // (100, -175).
            rectTransform.anchoredPosition = new Vector2(position.x + rectTransform.sizeDelta.x * 0.5f, position.y - rectTransform.sizeDelta.y * 0.5f);
            icon.position = index;
        }
    }

    /// <summary>
    /// Places one icon into the current occupancy without resetting it, using the same first-fit
    /// and expand-once rule as UpdateItemsPosition, and stamps holderWear on its item. A null icon
    /// is ignored.
    /// </summary>
    public void SetItemPosition(IconItem icon)
    {
        if (icon == null) return;
        icon.transform.SetParent(transform, false);
        icon.transform.SetAsLastSibling();
        Vector2 position;
        ItemSize index;
        RectTransform rectTransform = (RectTransform)icon.transform;

        rectTransform.sizeDelta = new Vector2(icon.Item.IconSize.column * cellSize, icon.Item.IconSize.row * cellSize);
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        rectTransform.anchorMin = anchorMin;
        rectTransform.anchorMax = anchorMax;

        if (!GetPosition(icon.Item.IconSize, out position, out index))
        {
            ExpandGrid();
            GetPosition(icon.Item.IconSize, out position, out index);
        }
        rectTransform.anchoredPosition = new Vector2(position.x + rectTransform.sizeDelta.x * 0.5f, position.y - rectTransform.sizeDelta.y * 0.5f);
        icon.position = index;

        icon.Item.wearState = holderWear;
    }

    #region grid functions
    /// <summary>
    /// Scans row by row from startIndex and takes the first free cell whose whole block fits. On
    /// success it marks that block full as a side effect, so calling it reserves space; on failure
    /// both outputs are zero.
    /// </summary>
    bool GetPosition(ItemSize size, out Vector2 position, out ItemSize index)
    {
        position = Vector2.zero;
        index = ItemSize.Zero;
        for (int i = startIndex.row; i < row; i++)
        {
            for (int j = startIndex.column; j < column; j++)
            {
                if (!holder[i, j].full)
                {
                    if (CheckSize(i, j, size))
                    {
                        position = holder[i, j].position;
                        SetCellFull(i, j, size);
                        index = new ItemSize(i, j);
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The bounds test comes first so blocks crossing the right or bottom edge fail before any
    /// out-of-range index is read. The break leaves only the inner loop, but success stays false
    /// once set.
    /// </summary>
    bool CheckSize(int startRow, int startColumn, ItemSize size)
    {
        bool success = true;
        if ((startRow + size.row <= row) && (startColumn + size.column <= column))
        {
            for (int i = startRow; i < (startRow + size.row); i++)
            {
                for (int j = startColumn; j < (startColumn + size.column); j++)
                {
                    if (holder[i, j].full)
                    {
                        success = false;
                        break;
                    }
                }
            }
        }
        else
            success = false;

        return success;
    }

    /// <summary>
    /// Does no bounds checks; callers pass a block already accepted by CheckSize.
    /// </summary>
    void SetCellFull(int startRow, int startColumn, ItemSize size)
    {
        for (int i = startRow; i < (startRow + size.row); i++)
        {
            for (int j = startColumn; j < (startColumn + size.column); j++)
            {
                holder[i, j].full = true;
            }
        }
    }

    /// <summary>
    /// Frees the block whose top-left is index; it must match a block earlier marked by
    /// SetCellFull, since no bounds are checked.
    /// </summary>
    void SetCellEmpty(ItemSize index, ItemSize size)
    {
        for (int i = index.row; i < (index.row + size.row); i++)
        {
            for (int j = index.column; j < (index.column + size.column); j++)
            {
                holder[i, j].full = false;
            }
        }
    }
    #endregion
}
