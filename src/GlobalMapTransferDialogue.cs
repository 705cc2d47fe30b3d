/*
 * Shows the modal prompt for travelling to a map entry point, with go and cancel buttons that hide
 * the panel through its CanvasGroup and then run the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GlobalMapTransferDialogue : MonoBehaviour 
{

		[SerializeField]
		private Text descriptionText;

		[SerializeField]
		private Button goButton;

		[SerializeField]
		private Button cancelButton;

		private CanvasGroup canvasGroup;

		public CanvasGroup CanvasGroup
		{
				get
				{
						if(canvasGroup == null)
								canvasGroup = GetComponent<CanvasGroup>();

						return canvasGroup;
				}
		}

		void OnEnable () 
		{
				EventManager.Instance.OnPlayerDie += OnPlayerDie;
		}

		void OnDisable () 
		{
				EventManager.Instance.OnPlayerDie -= OnPlayerDie;
		}

		private void OnPlayerDie(Player player)
		{
				// On player death the panel is hidden without running either callback.
				Hide();
		}

		private void ChangeVisibilityState(bool state)
		{
				CanvasGroup.alpha = state ? 1 : 0;
				CanvasGroup.interactable = state;
				CanvasGroup.blocksRaycasts = state;
		}

		public void Show(GlobalMapEntryPoint point, UnityAction onSuccess, UnityAction onCancel)
		{
				if(descriptionText)
						descriptionText.text = point.Description;

				ChangeVisibilityState(true);
				if(goButton)
				{
						// Clearing the listeners first drops callbacks left over from an earlier
						// Show.
						goButton.onClick.RemoveAllListeners();
						goButton.onClick.AddListener(Hide);
						goButton.onClick.AddListener(onSuccess);
				}

				if(cancelButton)
				{
						cancelButton.onClick.RemoveAllListeners();
						cancelButton.onClick.AddListener(Hide);
						cancelButton.onClick.AddListener(onCancel);
				}
		}

		private void Hide()
		{
				ChangeVisibilityState(false);
		}
}
