/*
 * Shows or hides a panel through its CanvasGroup and freezes game time while the panel is visible.
 * Showing a hidden panel saves the current Time.timeScale; showing sets it to zero. Hiding restores the saved value.
 * Each change then fires the matching event.
 */
using UnityEngine;
using UnityEngine.Events;

public class Panel : MonoBehaviour
{
    [SerializeField] private UnityEvent onShow;
    [SerializeField] private UnityEvent onHide;

    /// <summary>
    /// Time scale that Hide restores; seeded in Start and overwritten on every Show of a hidden panel.
    /// </summary>
    float openTimescale;

    private CanvasGroup group;

    public CanvasGroup Group
    {
        get
        {
            // Looks up the CanvasGroup on this object once and caches it.
            if (group == null)
                group = GetComponent<CanvasGroup>();

            return group;
        }
    }

    private void Start()
    {
        openTimescale = Time.timeScale;
    }

    public void Show()
    {
        ChangeVisibilityState(true);
    }

    public void Hide()
    {
        ChangeVisibilityState(false);
    }

    public void ChangeVisibilityState(bool state)
    {
        bool wasShown = Group.alpha == 1;
        Group.alpha = state ? 1 : 0;
        Group.interactable = state;
        Group.blocksRaycasts = state;

        if(state == false)
        {
            Time.timeScale = openTimescale;
            onHide.Invoke();
        }
        else
        {
            // An already shown panel keeps the time scale saved when it was first shown.
            if (!wasShown)
                openTimescale = Time.timeScale;
            Time.timeScale = 0;
            onShow.Invoke();
        }
    }
}
