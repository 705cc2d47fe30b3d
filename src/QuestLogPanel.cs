/*
 * Fills the panel once on Start with one quest entry per active or completed quest, chosen by
 * type, from the player's quest holder. It then sets its own height to fit those entries.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class QuestLogPanel : MonoBehaviour
{
    [SerializeField] private GameObject questItemPrefab;
    [SerializeField] private QuestLogType type;

    public enum QuestLogType
    {
        Active,
        Completed
    }

    // Use this for initialization
    public void Start()
    {
        var holder = FindObjectOfType<QuestSystem.PlayerQuestsHolder>();

        float height = 0;

        var rect = transform as RectTransform;
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);

        var layoutGrouo = GetComponent<VerticalLayoutGroup>();

        int count = type == QuestLogType.Active ? holder.ActiveQuestsCount : holder.CompletedQuestsCount;
        for(int i=0;i<count;i++)
        {
            // Active quests come back as pairs whose Key is the quest itself.
            var quest = type == QuestLogType.Active ? 
                holder.GetActiveQuest(i).Key :                
                holder.GetCompletedQuest(i);

            var go = Instantiate(questItemPrefab, transform.position, transform.rotation, transform);
            // Each entry adds its preferred height plus spacing, and the last spacing is removed
            // afterward: 3 entries of 40 with spacing 10 give 150 − 10 = 140, while none gives
            // −10, clamped to 0.
            height += go.GetComponent<LayoutElement>().preferredHeight + layoutGrouo.spacing;

            var questItem = go.GetComponent<QuestPalmtopItem>();
            questItem.Init(quest);
        }

        height -= layoutGrouo.spacing;
        if(height < 0)
            height = 0;

        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }
}
