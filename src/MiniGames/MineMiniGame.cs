/*
 * Runs a timed mini game. StartGame hides the HUD and freezes input, then after initialDelay a
 * time slider counts down while an arrow spins at a random speed and direction that is re-rolled
 * every minChangeSpeedDelay to maxChangeSpeedDelay seconds. Progress grows only while the knob's
 * anchored position differs from its parent's by more than shiftThreshold, at a rate taken from a
 * curve over the dot product of that offset's direction and the arrow's right axis. Filling the
 * progress slider fires success and ends the game after destroyDelay. Running out of time fires
 * failure and destroys the game at once, and CancelGame fires cancel and ends immediately. Ending
 * restores input and the HUD and destroys this object.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MiniGames
{
	public class MineMiniGame : MonoBehaviour, IMiniGame
	{
		[SerializeField] private UnityEvent onFailure;
		[SerializeField] private UnityEvent onSuccess;
		[SerializeField] private UnityEvent onCancel;

		[SerializeField] private Slider timeSlider;
		[SerializeField] private Slider progressSlider;
		[SerializeField] private RectTransform knob;
		[SerializeField] private RectTransform arrow;

		[SerializeField] private float destroyDelay = 3f;
		[SerializeField] private float speed = 10f;
		private float arrowSpeed = 10f;
		[SerializeField] private float minChangeSpeedDelay = 1f;
		[SerializeField] private float maxChangeSpeedDelay = 3f;
		[SerializeField] private float minSpeed = 40f;
		[SerializeField] private float maxSpeed = 120f;
		[SerializeField] private float shiftThreshold = 10f;
		[SerializeField] private float initialDelay = 2f;
		
		/// <summary>
		/// With the default curve, a dot product of 0 or below gives 2, falling linearly to 0 at
		/// 0.3 and above; at 0.15 the scaler is 1, so progress rises by 10 per second at speed 10.
		/// </summary>
		[SerializeField] private AnimationCurve growScaleOwerDotProduct = AnimationCurve.Linear(0f, 2f, 0.3f, 0f);

		private static FPController controller;

		#region IMiniGame implementation

		public UnityEvent OnFailure { get { return onFailure; } }
		public UnityEvent OnSuccess { get { return onSuccess; } }
		public UnityEvent OnCancel { get { return onCancel; } }

		private FPController Controller
		{
			get
			{
				if(controller == null)
				{
					controller = FindObjectOfType<FPController>();
				}

				return controller;
			}
		}

		public void StartGame()
		{
			// Stopping first keeps a repeated StartGame from running two game loops and two speed
			// loops.
			StopAllCoroutines();
			StartCoroutine(UpdateGame());
			StartCoroutine(UpdateArrowSpeed());
		}

		public void CancelGame()
		{
			OnCancel.Invoke();
			EndMiniGame();
		}

		#endregion IMiniGame implementation

		private IEnumerator UpdateArrowSpeed()
		{
			while(true)
			{
				// The integer Range(0, 100) yields 0..99, so each sign has an even chance.
				float sign = Random.Range(0, 100) < 50 ? -1f : 1f;
				arrowSpeed = sign * Random.Range(minSpeed, maxSpeed);
				yield return new WaitForSeconds(Random.Range(minChangeSpeedDelay, maxChangeSpeedDelay));
			}
		}

		private IEnumerator UpdateGame()
		{
			UIManager.Instance.IsVisible = false;
			EventManager.Instance.FreezeInput(true);
			yield return new WaitForSeconds(initialDelay);

			while(true)
			{
				timeSlider.value -= Time.deltaTime;
				// The slider clamps at its minimum, so when that minimum is 0 the value settles at
				// 0 and this check catches it.
				if(Mathf.Approximately(timeSlider.value, 0))
				{
					OnFailure.Invoke();

					EventManager.Instance.FreezeInput(false);
					UIManager.Instance.IsVisible = true;
					Destroy(gameObject);
					yield break;
				}

				arrow.transform.Rotate(Vector3.forward, arrowSpeed * Time.deltaTime);
				
				var knobParent = knob.parent as RectTransform;
				var difference = knob.anchoredPosition - knobParent.anchoredPosition;
				// While the knob stays within the threshold, the frame passes with no progress.
				if(shiftThreshold >= difference.magnitude)
				{
					yield return null;
					continue;
				}

				var normalizedDifference = difference.normalized;
				var dotProduct = Vector3.Dot(normalizedDifference, arrow.right);
				float scaler = growScaleOwerDotProduct.Evaluate(dotProduct);
				progressSlider.value += scaler * speed * Time.deltaTime;

				if(Mathf.Approximately(progressSlider.value, progressSlider.maxValue))
				{
					OnSuccess.Invoke();
					yield return new WaitForSeconds(destroyDelay);
					EndMiniGame();
					yield break;
				}

				yield return null;
			}
		}

		private void EndMiniGame()
		{
			EventManager.Instance.FreezeInput(false);
			UIManager.Instance.IsVisible = true;
			Destroy(gameObject);
		}
	}
}
