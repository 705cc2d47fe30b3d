/*
 * Defines crafting recipes as assets. Each recipe has an ID, a localized name and description, an
 * assembly or disassembly type, an ingredient list and weighted possible results. All recipe
 * assets in the Recipes resources folder are loaded once into a static list, which lookups by ID
 * search. Item entries name an item by its pick-up path and resolve both the database item and its
 * icon sprite lazily, caching them. IsMatch checks a set of inventory icons against the
 * ingredients by type, by number of entries and by summed quantity per item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Localization;
using Newtonsoft.Json;

[CreateAssetMenu(fileName = "Recipe group", menuName = "Craft/Recipe", order = 1)]
public class Recipe : ScriptableObject
{
    #region Nested class(es)

    [Serializable]
    public class CraftItemInfo
    {
        /// <summary>
        /// Loaded from the database on first use and shared by every entry for the rest of the
        /// session.
        /// </summary>
        private static List<BaseItem> allItems;
        private static List<BaseItem> AllItems
        {
            get
            {
                if (allItems == null)
                {
                    allItems = SQLite.Instance.GetAllItems(false);
                }
                return allItems;
            }
        }
        [SerializeField]
        private string prefabName;
        public string PrefabName
        {
            get
            {
                return prefabName;
            }
            set
            {
                prefabName = value;
            }
        }
        [SerializeField]
        private int count = 1;
        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
            }
        }
        private BaseItem item;
        public BaseItem Item
        {
            get
            {
                if (item == null)
                {
                    // Matched by the item's pick-up path. A null result is not cached, so the
                    // search repeats on each access.
                    item = AllItems.Find(x => { return x.PickUpPath == PrefabName; });
                }
                return item;
            }
        }
        private Sprite sprite;
        public Sprite Image
        {
            get
            {
                if (sprite == null)
                {
                    // The sprite comes from the first Image found in the item's icon prefab.
                    GameObject prefab = ObjectManager.Instance.GetPrefab(Item.IconPath);
                    sprite = prefab.GetComponentInChildren<UnityEngine.UI.Image>().sprite;
                }
                return sprite;
            }
        }
    }
    [Serializable]
    public class ResutingCraftInfo : CraftItemInfo
    {
        [SerializeField]
        private float probability = 0.5f;
        public float Probability
        {
            get
            {
                return probability;
            }
        }
    }
    [Serializable]
    public enum RecipeType
    {
        Assembly,
        Disassembly,
        // An assembly yields one result drawn by the results' probabilities (what CraftPanel and RecipeItemIcon show).
        ONE_FROM_RANDOM = Assembly
    }
    #endregion
    [SerializeField]
    private string recipeID;
    public string RecipeID
    {
        get
        {
            return recipeID;
        }
    }
    [SerializeField]
    private LocalizedStringBundle recipeName;
    public LocalizedStringBundle RecipeName
    {
        get
        {
            return recipeName;
        }
    }
    [SerializeField]
    internal LocalizedStringBundle recipeDescription;
    public LocalizedStringBundle RecipeDescription
    {
        get
        {
            return recipeDescription;
        }
    }
    [SerializeField]
    private RecipeType recipeType;
    [SerializeField]
    private List<CraftItemInfo> ingredients;
    [SerializeField]
    private List<ResutingCraftInfo> resultingItems;
    private static List<Recipe> allRecipes = null;
    public static List<Recipe> AllRecipes
    {
        get
        {
            CheckRecipes();
            return allRecipes;
        }
    }
    public static void CheckRecipes()
    {
        if (allRecipes == null)
        {
            allRecipes = new List<Recipe>();
            GC.Collect();
            // Runs only while the list is null; later calls reuse the cached list.
            allRecipes.AddRange(Resources.LoadAll<Recipe>("Recipes"));
        }
    }
    public static Recipe GetRecipeByID(string id)
    {
        // Returns null when no loaded recipe has the ID; if several share it, the first one loaded
        // wins.
        return AllRecipes.Find(x => { return x.RecipeID == id; });
    }
    public RecipeType Type
    {
        get
        {
            return recipeType;
        }
    }
    public List<CraftItemInfo> Ingredients
    {
        get
        {
            return ingredients;
        }
    }
    public List<ResutingCraftInfo> ResultingItems
    {
        get
        {
            return resultingItems;
        }
    }
    public bool IsMatch(IList<IconItem> items, RecipeType type)
    {
        if (recipeType != type)
        {
            return false;
        }
        // Entry counts must be equal. Two icons of one item checked against a single ingredient
        // entry fail here, even when their total quantity fits.
        if (items.Count != ingredients.Count)
        {
            return false;
        }
        List<IconItem> list = items as List<IconItem>;
        for (int i = 0; i < ingredients.Count; i++)
        {
            CraftItemInfo info = ingredients[i];
            // All icons of the ingredient's item are summed. An ingredient needing 3 matches two
            // icons holding 1 and 2, but not icons totalling 4.
            List<IconItem> added = list.FindAll(x => { return x.Item.PickUpPath == info.PrefabName; });
            if (added == null || added.Count == 0)
            {
                return false;
            }
            int count = 0;
            foreach (IconItem icon in added)
            {
                count += icon.Item.Count;
            }
            if (count != info.Count) return false;
        }
        return true;
    }
}
