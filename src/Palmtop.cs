using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;

/// <summary>
/// Represents the palmtop overlay. On Start it hides the HUD and announces that it is open. Close
/// hides it at once through its CanvasGroup, restores the HUD, announces that it is closed, fires
/// onClose and destroys the object after destroyDelay seconds.
/// </summary>
public class Palmtop : MonoBehaviour
{
    [SerializeField] private UnityEvent onClose;
    [SerializeField] private float destroyDelay = 3f;

    // Use this for initialization
    void Start()
    {
        UIManager.Instance.IsVisible = false;
        EventManager.Instance.SendOnPalmtopStateChanged(true);
    }

    public void Close()
    {
        var group = GetComponent<CanvasGroup>();
        group.alpha = 0f;
        group.interactable = false;
        group.blocksRaycasts = false;

        UIManager.Instance.IsVisible = true;

        Destroy(gameObject, destroyDelay); 
        EventManager.Instance.SendOnPalmtopStateChanged(false);
        onClose.Invoke();
    }
}
