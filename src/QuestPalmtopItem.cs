using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents one quest entry. Init shows the quest name and wires a click to open the description
/// panel and hide the quests page. When the panel later hides, the page is shown again and the
/// listener removes itself, so it runs once per click.
/// </summary>
public class QuestPalmtopItem : MonoBehaviour
{
    [SerializeField] private Text questName;

    private QuestsPage questsPage;
    private QuestsPage QuestsPage
    {
        get
        {
            if(questsPage == null)
            {
                questsPage = FindObjectOfType<QuestsPage>();
            }
            
            return questsPage;
        }
    }

    // Use this for initialization
    public void Init(QuestSystem.QuestStateMachine quest)
    {
        questName.text = quest.QuestName;

        // Copying into locals lets the click lambda keep the strings as they were at Init.
        var questNameString = quest.QuestName;
        var questDescriptionString = quest.QuestDescription;

        GetComponent<Button>().onClick.AddListener(() => {
            var descriptionPanel = FindObjectOfType<QuestDescriptionPanel>();
            descriptionPanel.Show(questNameString, questDescriptionString);
            descriptionPanel.OnHide.AddListener(OnDescriptionHide);
            QuestsPage.gameObject.SetActive(false);
        });
    }

    private void OnDescriptionHide()
    {
        var descriptionPanel = FindObjectOfType<QuestDescriptionPanel>();
        descriptionPanel.OnHide.RemoveListener(OnDescriptionHide);
        QuestsPage.gameObject.SetActive(true);
    }
}
