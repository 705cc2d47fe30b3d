/*
 * When the attached InteractableObject is interacted with, unlocks each listed recipe through the
 * scene's RecipesHolder.
 */
using System.Collections.Generic;
using UnityEngine;
using Interactables;

public class RecipeOpener : MonoBehaviour
{
    [SerializeField] private List<Recipe> recipesToBeOpened;

    void Start() 
    {
        InteractableObject interactable = GetComponent<InteractableObject>();
        // Without an InteractableObject on this object, no listener is added and these recipes are
        // never opened.
        if (interactable) interactable.OnInteraction.AddListener(OpenRecipes);
    }

    void OpenRecipes()
    {
        // Searched on every interaction; the first holder found in the scene is used.
        RecipesHolder recipeHolder = FindObjectOfType<RecipesHolder>();
        
        if (recipeHolder != null) 
        {
            for (int i=0; i<recipesToBeOpened.Count; i++)
            {
                // Null entries are skipped with a warning so the rest of the list still opens.
                if(recipesToBeOpened[i] == null)
                {
                    Debug.LogWarning("Empty recipe found.");
                    continue;
                }
                else recipeHolder.OpenRecipe(recipesToBeOpened[i]);
            }
        }
        else Debug.LogError("Can't open recipe. RecipeHolder not found");
    }
}
