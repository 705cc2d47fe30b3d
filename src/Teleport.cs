/*
 * An interactable that moves the player to another level. Using it sends the loading-screen image
 * to EventManager, then asks ApplicationManager to change level with the configured Transfer.
 */
using UnityEngine;
using UnityEngine.UI;
using Localization;

public class Teleport : MonoBehaviour, InteractionObject
{
	[SerializeField]
	Texture2D image;

	[SerializeField]
	Transfer transfer;

    [SerializeField]
    LocalizedStringBundle m_name;

    [SerializeField]
    Sprite m_icon;

    public Texture2D Image
	{
		get
		{
			return image;
		}
	}

	public Transfer Transfer
	{
		get
		{
			return transfer;
		}
	}

    public Sprite GetSprite
    {
        get
        {
            return m_icon;
        }
    }

    public string GetName
    {
        get
        {
            return m_name;
        }
    }

    public void OnUse(Player player)
	{
		// The image is sent before ChangeLevel is called.
		EventManager.Instance.SendOnSetLoadingScreen(image);
		ApplicationManager.Instance.ChangeLevel(Transfer);
	}

	public bool CanInteract(Player player)
	{
		return true;
	}
}
