/*
 * Base for windows toggled through a CanvasGroup: Awake hides the window, SetActive switches
 * opacity, interactivity and raycast blocking together, and isActive checks for full opacity.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public abstract class BaseUIWindow : MonoBehaviour
{
    protected CanvasGroup view;
    public bool isActive {
        get {
            return view.alpha == 1f;
        }
    }

    protected virtual void Awake()
    {
        view = GetComponent<CanvasGroup>();
        SetActive (false);
    }

    public virtual void SetActive(bool enable)
    {
        view.alpha = enable ? 1 : 0;
        view.interactable = enable;
        view.blocksRaycasts = enable;
    }
}
