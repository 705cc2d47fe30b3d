/*
 * Look button whose label names the interaction object currently reported by EventManager; the
 * button is interactable only while a named object is offered. Handlers subscribe in OnEnable and
 * unsubscribe in OnDisable. Zoom and conversations hide the label's GameObject, which is separate
 * from Text.enabled, the flag isActive reports.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LookButton : MonoBehaviour {

	public bool isActive
	{
		get 
		{
			return m_text.enabled;
		}
	}

	private Button m_button;
	private Text m_text;

	private InteractionObject m_InteractionObject;

	void Awake()
	{
		m_button = GetComponent<Button>();
		m_text = GetComponentInChildren<Text>();
		if(m_text.enabled)
		   m_text.enabled = false;
	}

	void OnEnable()
	{
		EventManager.Instance.OnGetInteractionObject += SetText;
		EventManager.Instance.OnWeaponZoom += HideText;
		EventManager.Instance.OnStartConversation += Hide;
		EventManager.Instance.OnStopConversation += Unhide;
	}

	void OnDisable()
	{
		EventManager.Instance.OnGetInteractionObject -= SetText;
		EventManager.Instance.OnWeaponZoom -= HideText;
		EventManager.Instance.OnStartConversation -= Hide;
		EventManager.Instance.OnStopConversation -= Unhide;
	}

	private void Hide()
	{
		HideText(true);
	}

	private void Unhide()
	{
		HideText(false);
	}

	/// <summary>
	/// true deactivates the label object and false reactivates it; for example Hide passes true.
	/// </summary>
	private void HideText(bool enabled)
	{
		m_text.gameObject.SetActive(!enabled);
	}

	/// <summary>
	/// Fetches the Button itself if this is called before Awake has cached it.
	/// </summary>
	public void AddListener(UnityAction action)
	{
		if(m_button != null)
		   m_button.onClick.AddListener(action);
		else
		{
			m_button = GetComponent<Button>();
			m_button.onClick.AddListener(action);
		}
	}

	public void SetText(InteractionObject interactionObject)
	{
		// A null object or a null name hides the label and disables the button, but only when the
		// label was showing.
		if(interactionObject != null && interactionObject.GetName != null)
		{
			if(!m_text.enabled)
			   m_text.enabled = true;

			m_text.text = interactionObject.GetName;
			m_button.interactable = true;
		}
		else if(m_text.enabled)
		{
			m_text.enabled = false;
			m_button.interactable = false;
		}

		// Stored even when null; SetTextEnabled uses it as a guard.
		m_InteractionObject = interactionObject;
	}

	public void SetTextEnabled(bool enabled)
	{
		// The XOR writes only when the current state differs from the request, and nothing changes
		// while there is no interaction object.
		if(m_InteractionObject != null && m_text.enabled ^ enabled)
		   m_text.enabled = enabled;
	}
}
