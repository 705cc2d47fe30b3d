/*
 * Finds and caches the AudioSource on this GameObject on first access to Source; Play has an empty
 * body.
 */
using UnityEngine;

public class SmoothOutSound : MonoBehaviour
{
	private AudioSource source;
	[SerializeField]
	private float volumeDownSpeed = 1;
	public AudioSource Source
	{
		get
		{
			if (source == null)
			{
				source = GetComponent<AudioSource>();
			}

			return source;
		}
	}

	public void Play()
	{
	}
}
