using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Fills itself with one row per recipe from the recipes holder each time it is enabled, and
/// destroys all its children on disable so the next enable rebuilds the list.
/// </summary>
public class RecipesPanel : MonoBehaviour 
{    
    [SerializeField] private GameObject recipeItemPrefab;
    [SerializeField] private float recipeHeight = 120;

    void OnEnable()
    {
        var recipes = FindObjectOfType<RecipesHolder>();

		var rectTransform = transform as RectTransform;
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);

        float height = 0;

        for(int i=0;i<recipes.RecipesCount;i++)
        {
            var recipe = recipes.GetRecipe(i);
            var go = Instantiate(recipeItemPrefab, transform.position, transform.rotation);
            var recipeItem = go.GetComponent<RecipeItem>();
            recipeItem.Init(recipe);
            var ls = recipeItem.transform.localScale;
            recipeItem.transform.SetParent(transform);
            recipeItem.transform.localScale = ls;

            // Every row counts as a fixed recipeHeight, so 5 recipes at 120 give 600.
            height += recipeHeight;
        }

        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    void OnDisable()
    {
		// Destroy takes effect at the end of the frame, so the child count and indexes stay valid
		// during this loop.
		for(int i=0;i<transform.childCount;i++)
			Destroy(transform.GetChild(i).gameObject);
    }
}
