/*
 * Stretches a UI tool from its start point toward its current position. Each frame, the head's
 * width becomes the planar distance moved since Start and the head turns to point along that
 * offset. The body's width then shrinks by a curve over that distance and takes the head's
 * rotation.
 */
using UnityEngine;

namespace MiniGame
{
	public class Srewdriver : MonoBehaviour
	{
		[SerializeField] private RectTransform head;

		private Vector3 initialPosition;
		private float initialWidth;

		/// <summary>
		/// The default curve runs from 1 at distance 0 down to 0.2 at 50, so at 25 units the body
		/// is 60% of its initial width.
		/// </summary>
		[SerializeField] private AnimationCurve sizeOverDistance = AnimationCurve.Linear(0f, 1f, 50, 0.2f);

		void Start()
		{
			initialPosition = transform.position;
			initialWidth = (transform as RectTransform).sizeDelta.x;

			if(head)
				head.position = transform.position;
		}

		void Update()
		{
			if(head == null)
				return;

			// Find information
			var toPosition = transform.position - initialPosition;
			// Dropping z means only the on-screen planar distance counts.
			toPosition.z = 0;

			var rectTransform = (RectTransform)transform;
			float newWidth = toPosition.magnitude;

			// Change head width
			head.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);

			// Change head rotation
			head.rotation = head.rotation * Quaternion.FromToRotation(head.transform.right, toPosition.normalized);

			// Change width and rotation
			rectTransform.sizeDelta = new Vector2(initialWidth * sizeOverDistance.Evaluate(newWidth), rectTransform.sizeDelta.y);
			rectTransform.rotation = head.rotation;
		}
	}
}
