/*
 * An interactable that asks ApplicationManager to save the game whenever a player uses it, showing
 * a fixed localized name and icon.
 */
using UnityEngine;
using Localization;

public class SaveButton : MonoBehaviour, InteractionObject
{
    [SerializeField]
    LocalizedStringBundle m_name;

    [SerializeField]
    Sprite m_icon;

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
        ApplicationManager.Instance.SaveGame();
    }

    public bool CanInteract(Player player)
    {
        return true;
    }
}
