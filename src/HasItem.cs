/*
 * Condition that totals the stack counts of every inventory item with a given prefab name and
 * compares that total with an optional count. Simple only asks whether any are held; the other
 * comparing types need the count variable.
 */
using UnityEngine;
using System.Collections.Generic;
using GalteVel;

[MenuLocation("Quest system/Inventory/Has item")]
public class HasItem : Condition
{
    [SerializeField]
    private ComparingType comparingType = ComparingType.Simple;
    [SerializeField]
    private StringVariable prefabName;
    [SerializeField]
    private IntegerVariable count;

    public enum ComparingType
    {
        Simple,
        Less,
        LessOrEqual,
        Equal,
        GreaterOrEqual,
        Greater
    }

    public override bool IsSatisfied
    {
        get
        {
            if(prefabName == null)
            {
                Debug.LogError("Prefab name should not be empty or null");
                return false;
            }

            // Simple ignores count entirely, so a null count is an error only for the other types.
            if(count == null && comparingType != ComparingType.Simple)
            {
                Debug.LogError("Count should not be null while comparing type is not Simple");
                return false;
            }

            // The loop below assumes Items is a List of BaseItem; the as-cast yields null for any
            // other collection type.
            List<BaseItem> inventoryItems = Inventory.Instance.Items as List<BaseItem>;

            int itemCount = 0;

            // Stacks are summed: two matching stacks of 3 and 2 give 5, which satisfies Equal 5 or
            // Greater 4 but not Greater 5.
            for(int i = 0; i < inventoryItems.Count; ++i)
            {
                BaseItem item = inventoryItems[i];

                if (item.PrefabName == prefabName.Value)
                {
                    itemCount += item.Count;
                }
            }

            switch (comparingType)
            {
                // Simple is true when at least one matching unit is held, so a total of 0 makes it
                // false.
                case ComparingType.Simple:
                    return itemCount > 0;
                case ComparingType.Less:
                    return itemCount < count.IntegerValue;
                case ComparingType.LessOrEqual:
                    return itemCount <= count.IntegerValue;
                case ComparingType.Equal:
                    return itemCount == count.IntegerValue;
                case ComparingType.GreaterOrEqual:
                    return itemCount >= count.IntegerValue;
                case ComparingType.Greater:
                    return itemCount > count.IntegerValue;
            }

            Debug.LogError("Unsupported comparing type");
            return false;
        }
    }
}
