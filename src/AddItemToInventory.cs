/*
 * Quest action that, when its state is entered, finds an item by prefab name (and optionally by
 * stack count) in Inventory.AllItems and gives the player a copy of it through
 * Inventory.Instance.CreateIcon. If a setting is missing or no item matches, it logs an error and
 * leaves the inventory unchanged.
 */
using UnityEngine;
using GalteVel;

[MenuLocation("Quest system/Inventory/Add item")]
public class AddItemToInventory : Action, IOnEnterHandler
{
    [SerializeField]
    private StringVariable prefabName;
    [SerializeField]
    private IntegerVariable count;

    /// <summary>
    /// With no count variable, any stack with the prefab name matches. With a count variable, the
    /// stack size must also be equal, so name "X" with count 5 skips an "X" stack of 3.
    /// </summary>
    private bool ItemMatches(BaseItem item)
    {
        if(count == null)
        {
            return item.PrefabName == prefabName.Value;
        }

        return item.PrefabName == prefabName.Value && item.Count == count.IntegerValue;
    }

    public void OnEnter(Transition transition)
    {
        if(prefabName == null || string.IsNullOrEmpty(prefabName.Value))
        {
            Debug.LogError("No prefab name was set");
            return;
        }

        BaseItem itemWithPrefabName = Inventory.AllItems.Find(ItemMatches);

        if(itemWithPrefabName == null)
        {
            Debug.LogError("No item with name " + prefabName.Value + " was found");
            return;
        }

        // The player gets a copy of the found entry, not the entry itself.
        Inventory.Instance.CreateIcon(itemWithPrefabName.Copy(), true);
    }
}
