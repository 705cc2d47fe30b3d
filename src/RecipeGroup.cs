/*
 * Asset holding a list of recipes that can be searched for a match or sampled at random.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Recipe group", menuName = "Craft/Recipe group", order = 0)]
public class RecipeGroup : ScriptableObject
{
    [SerializeField] List<Recipe> availableRecipes = new List<Recipe>();
    /// <summary>
    /// Returns the first recipe in list order that matches, or null if none does.
    /// </summary>
    public Recipe GetRecipeFor(IList<IconItem> items, Recipe.RecipeType type) => availableRecipes.Find(x => x.IsMatch(items, type));

    public Recipe GetRandomRecipe()
    {
        if (availableRecipes.Count == 0) return null;
        // The int overload of Random.Range excludes the max, so any index from 0 to Count-1 can be
        // picked.
        return availableRecipes[Random.Range(0, availableRecipes.Count)];
    }
}
