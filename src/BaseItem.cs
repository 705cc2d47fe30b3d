/*
 * Abstract base for inventory items kept in an SQLite table. The constructor sets the descriptive
 * fields, and subclasses supply copying, SQL values and parameters. Price doubles as a quest flag,
 * and buy-state prices are scaled by the current shop NPC's markup.
 */
using Mono.Data.Sqlite;
using UnityEngine;

public abstract class BaseItem
{
    public abstract BaseItem Copy();

    public abstract string Values { get; }

    public abstract SqliteParameter[] GetParameters();

    public WearState wearState;

    /// <summary>
    /// Read by Count and TotalPrice but never assigned here, so it stays 0 unless a subclass writes
    /// it.
    /// </summary>
    protected int m_count;

    public BaseItem(
        string table,
        int id,
        string name,        
        string description,
        float weight,
        float price,
        ItemSize iconSize,
        string iconPath,
        string pickUpPath,
        WearTypes wearType,
        WearState wearState)
    {
        Table = table;
        Id = id;
        Name = name;        
        Description = description;
        Price = price;
        Weight = weight;
        IconSize = iconSize;
        IconPath = iconPath;
        PickUpPath = pickUpPath;
        WearType = wearType;
        this.wearState = wearState;   
    }

    public string Table { get; protected set; }

    public int Id { get; protected set; }

    public string Name { get; protected set; }

    public string Description { get; protected set; }

    public float Price { get; protected set; }

    public float Weight { get; protected set; }

    public ItemSize IconSize { get; protected set; }

    public string IconPath { get; protected set; }

    public string PickUpPath { get; protected set; }

    public WearTypes WearType { get; protected set; }

    public bool IsQuestItem
    {
        get
        {
            return Price <= 0;
        }
		set
		{
			// Flips the sign of Price and keeps its size, so 5 becomes -5 when marked as a quest
			// item. A price of 0 counts as a quest item either way.
			Price = value ? -Mathf.Abs(Price) : Mathf.Abs(Price);
		}
    }

    public float ScaledPrice
    {
        get
        {
            // Reads the markup from the UIManager singleton's current shop NPC, so one must be set
            // when buy-state items are priced.
            if (wearState == WearState.ItemsForBuy || wearState == WearState.AllBuyItems)
                return TotalPrice * Singleton<UIManager>.Instance.CurrentShopNPC.Markup;
            else
                return TotalPrice;
        }
         
    }

    public string PrefabName
    {
        get
        {
            int i = IconPath.LastIndexOf('/');
            if (i == -1)
            {
                Debug.LogError("No slashes in path");
                return string.Empty;
            }
            string prefab = IconPath.Substring(i + 1);
            // For "Icons/Sword.prefab" this gives "Sword". The last path segment is assumed to end
            // with ".prefab".
            return prefab.Substring(0, prefab.Length - ".prefab".Length);
        }
    }

    public virtual int Count 
    { 
        get 
        { 
            return m_count; 
        }
        // The assigned value is ignored, so a subclass must override this setter to make the count
        // writable.
        set { }
    }

    /// <summary>
    /// Per-item weight, not multiplied by Count.
    /// </summary>
    public virtual float TotalWeight
    {
        get
        {
            return Weight;
        }
    }

    public virtual float TotalPrice
    {
        get
        {
            return Price * m_count;
        }
    }

    public override string ToString()
    {
        return string.Format("[{0}] Name: {1}, Weight: {2:f2}, Price: {3:f2}, Count: {4} ",
            GetType(), Name, Weight, Price, Count);
    }
}
