/*
 * Runs the crafting presentation on a CanvasGroup panel. Show sets the title, makes the panel
 * visible and starts a coroutine that freezes game time, lists the possible items, waits, draws a
 * random result and asks the caller's callback to perform the craft. The callback receives the
 * chosen result index and returns the items actually produced. Those items are revealed, and after
 * a further wait the previous time scale is restored and the panel hides itself. All waits use
 * unscaled time because the coroutine sets Time.timeScale to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;
using Localization;

public class CraftPanel : MonoBehaviour
{
    private CanvasGroup Group
    {
        get
        {
            if (group == null) group = GetComponent<CanvasGroup>();
            return group;
        }
    }
    private CanvasGroup group;
    [SerializeField]
    private float delay = 5f;
    [SerializeField]
    private float delayAfterCraft = 3f;
    [SerializeField]
    private Panel noItemsPanel;
    [SerializeField]
    private Text title;
    [SerializeField]
    private LocalizedStringBundle assembleTitle;
    [SerializeField]
    private LocalizedStringBundle disassembleTitle;
    [SerializeField]
    private LocalizedStringBundle trashTitle;
    [SerializeField]
    private UnityEvent onBecomeVisible;
    [SerializeField]
    private UnityEvent onBecomeInvisible;
    [SerializeField]
    private UnityEvent onCrafted;
    [SerializeField]
    private LocalizedStringBundle probabilityText;
    [SerializeField]
    private GameObject possibleItemPrefab;
    [SerializeField]
    private GameObject craftedItemPrefab;
    [SerializeField]
    private RectTransform possibleCraftsPanel;
    [SerializeField]
    private RectTransform craftedItemsPanel;
    /// <summary>
    /// speed of alpha changing;
    /// </summary>
    [SerializeField]
    private float countShowSpeed = 0.4f;
    private void Awake()
    {
        // Hidden without the event at start, so onBecomeInvisible listeners fire only after a
        // craft.
        Hide(false);
    }
    private void Hide(bool triggerEvent = true)
    {
        Group.alpha = 0f;
        Group.interactable = false;
        Group.blocksRaycasts = false;
        if (triggerEvent) onBecomeInvisible.Invoke();
    }
    public void ShowWarning()
    {
        noItemsPanel.Show();
    }
    public void Show(Recipe recipe, int trashCount, System.Func<int, bool, List<Recipe.ResutingCraftInfo>> callback)
    {
        // A trashCount of -1 means a normal recipe, titled by its type. Any other value uses the
        // trash title and is later shown as the count of every crafted item.
        if (trashCount == -1) title.text = recipe.Type == Recipe.RecipeType.Assembly ? assembleTitle : disassembleTitle;
        else title.text = trashTitle;
        Group.alpha = 1f;
        Group.interactable = true;
        Group.blocksRaycasts = true;
        onBecomeVisible.Invoke();
        StartCoroutine(DoDisplayCraft(recipe, trashCount, callback));
    }
    private IEnumerator Show(CanvasGroup group, float speed)
    {
        while (group.alpha < 0.98f)
        {
            group.alpha += speed * Time.unscaledTime;
            yield return null;
        }
        group.alpha = 1f;
    }
    private IEnumerator DoDisplayCraft(Recipe recipe, int trashCount, System.Func<int, bool, List<Recipe.ResutingCraftInfo>> callback)
    {
        bool isTrash = !(trashCount == -1);
        ClearPanel(craftedItemsPanel);
        // Game time stops for the whole presentation, and the scale saved here is restored at the
        // end.
        float previousTimescale = Time.timeScale;
        Time.timeScale = 0f;
        float startTime = Time.unscaledTime;
        List<BaseItem> allItems = SQLite.Instance.GetAllItems(false);
        float chance = 0f;
        int foundIndex = 0;
        List<Recipe.CraftItemInfo> infos = new List<Recipe.CraftItemInfo>();
        // Assembly and trash crafts preview the possible results; disassembly previews the
        // recipe's ingredient list instead.
        if (recipe.Type == Recipe.RecipeType.Assembly || isTrash)
        {
            // The conversion keeps the ResutingCraftInfo instances, which DisplayItems detects to
            // show their probabilities.
            infos.AddRange(recipe.ResultingItems.ConvertAll<Recipe.CraftItemInfo>(x => { return x; }));
        }
        else
        {
            infos.AddRange(recipe.Ingredients);
        }
        DisplayItems(infos, possibleItemPrefab, possibleCraftsPanel);
        // Time.unscaledTime keeps advancing while timeScale is zero, so this waits delay real
        // seconds.
        while (Time.unscaledTime - startTime < delay)
        {
            yield return null;
        }

        // Weighted draw over running sums. With results weighted 0.5, 0.3 and 0.2 and a draw of
        // 0.65, the sum first reaches the draw at 0.8, so index 1 is chosen. If the weights sum
        // below the draw, FindIndex gives -1 and that value is passed on.
        chance = Random.Range(0f, 1f);
        float accumulated = 0f;
        foundIndex = recipe.ResultingItems.FindIndex(x =>
        {
            accumulated += x.Probability;
            return accumulated >= chance;
        });
        // The callback performs the craft for the chosen index and returns what to reveal; the
        // bool argument is always true here.
        List<Recipe.ResutingCraftInfo> craftInfo = callback.Invoke(foundIndex, true);
        // The returned items use trashCount as a forced count, which is -1 for normal crafts, so
        // their own counts appear.
        DisplayItems(craftInfo.ConvertAll<Recipe.CraftItemInfo>(x =>
        {
            return x;


        }), craftedItemPrefab, craftedItemsPanel, trashCount);

        onCrafted.Invoke();
        // Realtime wait, again because game time is frozen.
        yield return new WaitForSecondsRealtime(delayAfterCraft);
        Time.timeScale = previousTimescale;
        Hide(true);



    }
    private void ClearPanel(RectTransform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount and the indices stay
            // stable during this loop.
            Destroy(parent.GetChild(i).gameObject);
        }
    }
    private void DisplayItems(List<Recipe.CraftItemInfo> possibleItems, GameObject prefab, RectTransform parent, int forceCount = -1)
    {
        ClearPanel(parent);
        List<BaseItem> allItems = SQLite.Instance.GetAllItems(false);
        for (int i = 0; i < possibleItems.Count; i++)
        {
            Recipe.CraftItemInfo info = possibleItems[i];

            BaseItem item = info.Item;
            // Spawned at the panel's position and then reparented; the scale is saved first and
            // reapplied after SetParent.
            GameObject icon = Instantiate(prefab, transform.position, transform.rotation);

            CraftItemIcon craftItemIcon = icon.GetComponent<CraftItemIcon>();

            Image image = craftItemIcon.Icon;
            image.sprite = info.Image;
            Text countText = craftItemIcon.CountText;
            countText.text = forceCount == -1 ? possibleItems[i].Count.ToString() : forceCount.ToString();
            Text probabilityChance = craftItemIcon.ProbabilityText;
            if (probabilityChance != null)
            {
                // Only resulting items carry a probability, shown as a rounded whole percentage
                // through the probabilityText format, so 0.35 becomes 35. Ingredient icons hide
                // the field.
                if (possibleItems[i] is Recipe.ResutingCraftInfo)
                {
                    Recipe.ResutingCraftInfo resutingCraftInfo = possibleItems[i] as Recipe.ResutingCraftInfo;
                    probabilityChance.text = string.Format((string)probabilityText, (int)Mathf.Round(resutingCraftInfo.Probability * 100f));
                }
                else
                {
                    probabilityChance.gameObject.SetActive(false);
                }
            }
            Vector3 defaultScale = icon.transform.localScale;
            icon.transform.SetParent(parent);
            icon.transform.localScale = defaultScale;
        }
    }
}
