using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an item's count and sprite; the probability panel appears only for resulting-item info in
/// an assembly recipe.
/// </summary>
public class RecipeItemIcon : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private RectTransform probabilityPanel;
    [SerializeField] private Text probabilityText;
	[SerializeField] private Text countText;

    private Image Image { get { return image; } }

    public void Init(Recipe.CraftItemInfo info, bool isAssemble, Recipe.CraftItemInfo previousItem)
    {
        this.countText.text = info.Count.ToString();
        Image.sprite = info.Image;

        if(info is Recipe.ResutingCraftInfo && isAssemble)
        {
            var result = info as Recipe.ResutingCraftInfo;
            probabilityPanel.gameObject.SetActive(true);

            // Probability is a fraction: 0.254 becomes 25.4, rounds to 25 and shows "25%".
            var percentage = (int)Mathf.Round(result.Probability * 100);
            probabilityText.text = percentage + "%";
        }
        else
        {
            probabilityPanel.gameObject.SetActive(false);
        }
    }
}
