using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MiniGames
{
	/// <summary>
	/// Spawns the configured mini game prefab at this object's position and rotation, starts it,
	/// and relays its success, failure and cancel events to this component's own inspector events.
	/// The prefab is checked for an IMiniGame before spawning, and the spawned copy is checked
	/// again and destroyed if none is found. CancelGame forwards to the spawned game while it still
	/// exists.
	/// </summary>
	public class MiniGameController : MonoBehaviour
	{
		[SerializeField] private GameObject miniGamePrefab;
		[SerializeField] private UnityEvent onSuccess;
		[SerializeField] private UnityEvent onFailure;
		[SerializeField] private UnityEvent onCancel;

		private GameObject miniGame;

		public void StartGame()
		{
			if(miniGamePrefab == null)
			{
				Debug.LogWarning("Mini game is not set");
				return;
			}

			if(miniGamePrefab.GetComponentInChildren<IMiniGame>() == null)
			{
				Debug.LogWarning("Mini game prefab has no IMiniGame component");
				return;
			}

			// Calling this again replaces the stored reference, so CancelGame only reaches the
			// latest spawn.
			miniGame = Instantiate(miniGamePrefab, transform.position, transform.rotation);

			var miniGameInterface = miniGame.GetComponentInChildren<IMiniGame>();

			if(miniGameInterface == null)
			{
				Debug.LogWarning("Mini game prefab has no IMiniGame component");
				Destroy(miniGame);
				return;
			}

			miniGameInterface.OnSuccess.AddListener(OnSuccess);
			miniGameInterface.OnFailure.AddListener(OnFailure);
			miniGameInterface.OnCancel.AddListener(OnCancel);

			if(miniGameInterface is ICancelableMiniGame)
			{
				(miniGameInterface as ICancelableMiniGame).OnCancel.AddListener(OnCancel);
			}

			miniGameInterface.StartGame();
		}

		public void CancelGame()
		{
			// After the game destroys itself, Unity's null comparison is true, so nothing is
			// cancelled.
			if(miniGame == null)
				return;

			var miniGameInterface = miniGame.GetComponentInChildren<IMiniGame>();

			if(miniGameInterface == null)
				return;

			miniGameInterface.CancelGame();
		}

		private void OnSuccess()
		{
			onSuccess.Invoke();
		}

		private void OnFailure()
		{
			onFailure.Invoke();
		}

		private void OnCancel()
		{
			onCancel.Invoke();
		}
	}
}
