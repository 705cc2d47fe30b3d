/*
 * Shows a quest's name and description by making its CanvasGroup visible and clickable, and hides
 * the panel again by reversing that. IsVisible tracks the state, and OnShow or OnHide fires after
 * each change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class QuestDescriptionPanel : MonoBehaviour
{
    [SerializeField] private Text questName;
    [SerializeField] private Text questDescription;

    [SerializeField] private UnityEvent onShow;
    [SerializeField] private UnityEvent onHide;

    private bool isVisible;

    public UnityEvent OnShow { get { return onShow; } }
    public UnityEvent OnHide { get { return onHide; } }
    public bool IsVisible { get { return isVisible; } }

    public void Show(string inName, string inDescription)
    {
        var group = GetComponent<CanvasGroup>();
        group.alpha = 1;
        group.blocksRaycasts = true;
        group.interactable = true;

        questName.text = inName;
        questDescription.text = inDescription;
        isVisible = true;

        OnShow.Invoke();
    }

    public void Hide()
    {
        var group = GetComponent<CanvasGroup>();
        group.alpha = 0;
        group.blocksRaycasts = false;
        group.interactable = false;

        isVisible = false;

        // QuestPalmtopItem listens here to show the quests page again; this fires even if the
        // panel was already hidden.
        OnHide.Invoke();
    }
}
