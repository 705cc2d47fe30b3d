/*
 * Plays a random child AudioSource at random pauses while something is inside this object's
 * trigger, with at most one sound loop running.
 */
using UnityEngine;

public class EnviromentSound : MonoBehaviour
{
	[SerializeField]
	private float minDelay = 2;
	[SerializeField]
	private float maxDelay = 10;
	private WaitForSeconds[] delays;
	WaitForSeconds[] Delays
	{
		get
		{
			// Built once on first use as 50 waits, each fixed at a random length between minDelay
			// and maxDelay. Every later pause is picked from this pool.
			if (delays == null)
			{
				delays = new WaitForSeconds[50];

				for (int i = 0; i < delays.Length; i++)
				{
					delays[i] = new WaitForSeconds(Random.Range(minDelay, maxDelay));
				}
			}

			return delays;
		}
	}

	private AudioSource[] sources;

	void Start ()
	{
		sources = GetComponentsInChildren<AudioSource>();
	}

	Coroutine updateSound;

	public void OnTriggerEnter(Collider other)
	{
		//если мы уже играем звук, запускать новый не нужно
		if (updateSound != null)
		{
			return;
		}

		updateSound = StartCoroutine(UpdateSound());
	}

	public void OnTriggerExit(Collider other)
	{
		// Any collider leaving the trigger stops the loop, even while others are still inside.
		if (updateSound != null)
		{
			StopCoroutine(updateSound);
			updateSound = null;
		}
	}

	AudioSource GetRandomSound()
	{
		// Returns null before Start has run or when there are no child sources.
		if(sources == null || sources.Length == 0)
		{
			return null;
		}

		return sources[Random.Range(0, sources.Length)];
	}

	System.Collections.IEnumerator UpdateSound()
	{
		while (true)
		{
			yield return Delays[(Random.Range(0, Delays.Length))];

			AudioSource source = GetRandomSound();

			if(source != null)
			{
				source.Play();
			}
		}
	}
}
