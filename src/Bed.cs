using UnityEngine;
using Localization;

/// <summary>
/// A place to sleep: used through the look button, it opens the sleep panel under the HUD
/// while the player's status allows sleeping.
/// </summary>
public class Bed : MonoBehaviour, InteractionObject
{
    [SerializeField]
    LocalizedStringBundle m_name;

    [SerializeField]
    Sprite m_icon;

    [SerializeField]
    GameObject sleepPanelPrefab;

    public string GetName
    {
        get
        {
            return m_name;
        }
    }

    public Sprite GetSprite
    {
        get
        {
            return m_icon;
        }
    }

    public void OnUse(Player player)
    {
        if (player.CanSleepDueToStatus())
        {
            Instantiate(sleepPanelPrefab, UIManager.Instance.transform, false);
        }
    }

    public bool CanInteract(Player player)
    {
        return true;
    }
}
