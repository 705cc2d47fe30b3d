/*
 * Keeps the IDs of recipes the player has discovered and saves them as JSON under the "Recipes"
 * key. On start it preloads the recipe assets, subscribes Save to the game-save event and loads
 * stored data once the item database is ready. It reloads the same way after each level reload.
 * GetRecipe maps a discovered index back to its recipe asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class RecipesHolder : MonoBehaviour
{
    [Serializable]
    public class RecipesData
    {
        [SerializeField]
        private List<string> foudRecipes = new List<string>();
        public List<string> FoundRecipes
        {
            get
            {
                return foudRecipes;
            }
        }
    }

    public int RecipesCount
    {
        get
        {
            return data.FoundRecipes.Count;
        }
    }
    private RecipesData data = new RecipesData();
    public Recipe GetRecipe(int index)
    {
        string recipeName = data.FoundRecipes[index];
        // Returns null if the stored ID matches no loaded recipe.
        return Recipe.GetRecipeByID(recipeName);
    }
    private void OnEnable()
    {
        EventManager.Instance.OnLevelReloadEnd += Reset;
    }
    private void OnDisable()
    {
        EventManager.Instance.OnLevelReloadEnd -= Reset;
    }
    private void Reset()
    {
        StartCoroutine(DoReset());
    }
    protected IEnumerator WaitForDatabaseIsReady()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        // Checked once per frame, at end of frame, until the database is ready.
        while (!Singleton<ItemDatabase>.Instance.Ready)
        {
            yield return wait;
        }
    }
    private IEnumerator DoReset()
    {
        yield return StartCoroutine(WaitForDatabaseIsReady());
        Load();
    }
    IEnumerator Start()
    {
        Recipe.CheckRecipes();
        EventManager.Instance.OnSaveGame += Save;
        yield return StartCoroutine(WaitForDatabaseIsReady());
        Load();
    }
    protected void OnDestroy()
    {
        EventManager.Instance.OnSaveGame -= Save;
    }
    public void Save()
    {
        string saveName = "Recipes";
        PlayerSaveManager.AddSave(saveName, JsonUtility.ToJson(data, true));
    }
    private void Load()
    {
        string saveName = "Recipes";
        if (PlayerSaveManager.HasKey(saveName))
        {
            // Replaces the whole in-memory list. When no save exists, IDs found in this session
            // are kept, including across a level reload.
            data = JsonUtility.FromJson<RecipesData>(PlayerSaveManager.LoadSave<string>(saveName));
        }
    }
    public void OpenRecipe(Recipe recipe)
    {
        // Duplicates are skipped, so each ID appears once and RecipesCount counts distinct
        // recipes.
        if (!data.FoundRecipes.Contains(recipe.RecipeID))
        {
            data.FoundRecipes.Add(recipe.RecipeID);
        }
    }
}
