using UnityEngine;

/// <summary>
/// Makes disappear dialogue window after period of time.
/// </summary>
public class DelayedWindowHider : MonoBehaviour 
{
    #region Public and private fields.

    [SerializeField]
    private bool clearOnHide = true;

    [SerializeField]
    private float delay = 3.0f;

    #endregion

    #region Unity methods.

    /// <summary>
    /// Called by unity, adding listener on appearing window.
    /// </summary>
    private void Start() 
    {
        GetComponent<GalraVio.DialogueWindow>().OnShow.AddListener(OnShow);
    }

    #endregion

    #region Methods.

    /// <summary>
    /// Called on window appearing, hides in delay time.
    /// </summary>
    private void OnShow()
    {
        Invoke("Hide", delay);
    }

    /// <summary>
    /// Hides window after delay in windows appearance.
    /// Clears window state if clearOnHide is set.
    /// </summary>
    private void Hide()
    {
        GalraVio.DialogueWindow dialogueWnidow = GetComponent<GalraVio.DialogueWindow>();
        dialogueWnidow.IsVisible = false;

        if (clearOnHide)
        {
            dialogueWnidow.Clear();
        }
    }

    #endregion
}
