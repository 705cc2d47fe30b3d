/*
 * Builds one recipe row by setting its name, spawning an icon per ingredient and per resulting
 * item into their panels, and refreshing each panel's horizontal layout. The assembly flag is
 * passed to every icon, and each result icon also receives the result before it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecipeItem : MonoBehaviour
{
	[SerializeField] private Text recipeItemText;
    [SerializeField] private RectTransform recipeIngredientsPanel;
	[SerializeField] private RectTransform recipeResultsPanel;

	[SerializeField] private GameObject iconPrefab;

	public void Init(Recipe recipe)
	{
		recipeItemText.text = recipe.RecipeName;

		for(int i = 0; i < recipe.Ingredients.Count; i++)
		{
            var info = recipe.Ingredients[i];

			var iconGO = Instantiate(iconPrefab, transform.position, transform.rotation);
			var icon = iconGO.GetComponent<RecipeItemIcon>();
			icon.Init(recipe.Ingredients[i], recipe.Type == Recipe.RecipeType.Assembly, null);
			// SetParent keeps world scale by default, so the local scale is saved and restored to
			// keep the prefab's size.
			var ls = icon.transform.localScale;
			icon.transform.SetParent(recipeIngredientsPanel);
			icon.transform.localScale = ls;
		}

		var layoutGroup = recipeIngredientsPanel.GetComponent<LayoutGroup>();
		// Lays the new icons out horizontally at once rather than waiting for the next layout
		// pass.
		layoutGroup.SetLayoutHorizontal();


		for(int i = 0; i < recipe.ResultingItems.Count; i++)
		{
            var info = recipe.ResultingItems[i];

			var iconGO = Instantiate(iconPrefab, transform.position, transform.rotation);
			var icon = iconGO.GetComponent<RecipeItemIcon>();
			icon.Init(recipe.ResultingItems[i], recipe.Type == Recipe.RecipeType.Assembly, i != 0 ? recipe.ResultingItems[i - 1] : null);
			var ls = icon.transform.localScale;
			icon.transform.SetParent(recipeResultsPanel);
			icon.transform.localScale = ls;
		}

		var layoutResultsGroup = recipeResultsPanel.GetComponent<LayoutGroup>();
		layoutResultsGroup.SetLayoutHorizontal();
    }
}
