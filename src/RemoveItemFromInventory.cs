/*
 * Quest action that, on entering its state, takes an item out of the inventory by prefab name.
 * Stackable items lose a count and are removed only when the stack runs out.
 */
using GalteVel;
using UnityEngine;
using System.Collections.Generic;

[MenuLocation("Quest system/Inventory/Remove item")]
public class RemoveItemFromInventory : Action, IOnEnterHandler
{
    [SerializeField]
    private StringVariable prefabName;
    [SerializeField]
    private IntegerVariable count;

    public void OnEnter(Transition transition)
    {
        if (prefabName == null || string.IsNullOrEmpty(prefabName.Value))
        {
            Debug.LogError("No prefab name was set");
            return;
        }

        var items = Inventory.Instance.Items as List<BaseItem>;
        // Only the first item whose PrefabName matches is affected, and nothing happens when none
        // matches.
        var item = items.Find(x => x.PrefabName == prefabName.Value);

        if (item == null)
        {
            return;
        }

        if (item is StackableItem)
        {
            // With no count variable the whole stack is taken. For example, a stack of 5 with
            // count 3 leaves 2, while count 7 subtracts 5 and removes the item, since 5 <= 7.
            var count = this.count != null ? this.count.IntegerValue : item.Count;
            var itemAmount = item.Count;
            item.Count -= Mathf.Min(itemAmount, count);

            if (itemAmount <= count)
            {
                Inventory.Instance.RemoveItemFromInventory(item);
            }

            Inventory.Instance.RemoveAllEmptyIcons();
        }
        else
        {
            Inventory.Instance.RemoveItemFromInventory(item);
        }
    }
}
