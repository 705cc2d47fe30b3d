/*
 * A Box that crafts from the items in a CellHolder. TryCreate asks each recipe group for a recipe
 * matching the holder's icons, and when none matches it takes a random recipe from a random
 * failure group, marked as trash. It then counts the input items, destroys them and opens the
 * CraftPanel. The panel's callback chooses the results and, when asked to create, spawns them into
 * the holder. The static open and close events fire after the base Box behavior and are shared by
 * every workbench.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Workbench : Box
{
    [SerializeField]
    List<RecipeGroup> recipeGroups;

    [SerializeField]
    List<RecipeGroup> failureGroups;

    [SerializeField]
    static UnityEngine.Events.UnityEvent onWorkbanchOpened = new UnityEngine.Events.UnityEvent();

    [SerializeField]
    static UnityEngine.Events.UnityEvent onWorkbanchClosed = new UnityEngine.Events.UnityEvent();

    public static UnityEngine.Events.UnityEvent OnWorkbanchOpened
    {
        get
        {
            return onWorkbanchOpened;
        }
    }

    public static UnityEngine.Events.UnityEvent OnWorkbanchClosed
    {
        get
        {
            return onWorkbanchClosed;
        }
    }

    public override void Close()
    {
        base.Close();
        onWorkbanchClosed.Invoke();
    }

    public override void OnUse(Player player)
    {
        base.OnUse(player);
        onWorkbanchOpened.Invoke();
    }

    public virtual void TryCreate(CellHolder holder, Recipe.RecipeType type)
    {
        Recipe recipe = null;
        // List order is priority: the first group that returns a recipe wins, and null groups are
        // skipped.
        for (int i = 0; i < recipeGroups.Count; ++i)
        {
            var group = recipeGroups[i];
            if (group == null)
            {
                continue;
            }
            recipe = group.GetRecipeFor(holder.icons, type);
            if (recipe != null)
            {
                break;
            }
        }

        bool isTrash = false;
        if (recipe == null)
        {
            // With no failure groups, unmatched input does nothing.
            if(failureGroups.Count == 0)
            {
                return;
            }

            int randomGroup = UnityEngine.Random.Range(0, failureGroups.Count);
            recipe = failureGroups[randomGroup].GetRandomRecipe();
            isTrash = true;
        }

        if (recipe == null)
        {
            Debug.LogError("Recipe not found");
            return;
        }

        int itemsCount = 0;
        foreach (var icon in holder.icons)
        {
            var stackableItem = icon.Item as StackableItem;
            // Stackables count their Count and other items count as 1: a stack of 5 plus one sword
            // gives 6.
            itemsCount += stackableItem != null ? stackableItem.Count : 1;
        }

        var craftPanel = FindObjectOfType<CraftPanel>();

        // An empty holder only shows the panel's warning and leaves the holder untouched.
        if(itemsCount == 0)
        {
            if (craftPanel)
                craftPanel.ShowWarning();
            return;
        }

        if (craftPanel)
        {
            // Inputs are destroyed only when a CraftPanel exists; without one, nothing is consumed
            // or crafted.
            holder.DestroyItems();
            var items = SQLite.Instance.GetAllItems();
            // Trash passes the input count to the panel; real recipes pass -1.
            craftPanel.Show(recipe, isTrash ? itemsCount : -1, (index, create) => 
            {
                List<Recipe.ResutingCraftInfo> toCreate = new List<Recipe.ResutingCraftInfo>();
                // ONE_FROM_RANDOM or trash yields the single result at index; otherwise all
                // results.
                if (type == Recipe.RecipeType.ONE_FROM_RANDOM || isTrash)
                {
                    toCreate.Add(recipe.ResultingItems[index]);
                }
                else
                {
                    toCreate.AddRange(recipe.ResultingItems);
                }

                if (create)
                {
                    foreach (var item in toCreate)
                    {
                        // The result item is matched by PickUpPath equal to the prefab name.
                        var resultItem = items.Find((x) => x.PickUpPath == item.PrefabName);

                        var crafted = holder.CreateItem(resultItem);
                        if(crafted.Item is StackableItem)
                        {
                            crafted.Item.Count = isTrash ? itemsCount : item.Count;
                        }
                        else
                        {
                            // Non-stackables spawn the first item plus count-1 copies: Count 3
                            // gives the created item and 2 copies.
                            for (int i = 0, n = (isTrash ? itemsCount : item.Count) - 1; i < n; ++i)
                            {
                                holder.CreateItem(resultItem.Copy());
                            }
                        }
                    }
                }
                // The chosen list is returned even when create is false.
                return toCreate;
            });
        }
    }
}
