/*
 * Turns this object's CanvasGroup interactivity on or off as EventManager reports the top panel
 * state.
 */
using UnityEngine;

public class ToPanel : MonoBehaviour
{
	private CanvasGroup group;

	private void Awake()
	{
		group = GetComponent<CanvasGroup>();
		EventManager.Instance.OnTopPanelStateChanged += OnTopPanelChanged;
	}

	void OnDestroy()
	{
		// Skips unsubscribing if the manager is already gone during teardown.
		if (EventManager.Instance != null)
		{
			EventManager.Instance.OnTopPanelStateChanged -= OnTopPanelChanged;
		}
	}

	void OnTopPanelChanged(bool state)
	{
		group.interactable = state;
	}
}
