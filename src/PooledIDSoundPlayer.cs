/*
 * Plays pooled sounds chosen by string id. On first use, the serialized id–clip list is turned
 * into a dictionary. Duplicate ids and null clips are logged and skipped, so the first valid entry
 * for an id wins, and later edits to the list are not picked up. Unknown ids are ignored silently.
 * The total delay is the caller's delay plus the entry's DelayChange; for example, 0.2 + 0.1 plays
 * after 0.3 s.
 */
using System.Collections.Generic;
using UnityEngine;



[System.Serializable]
public class SoundIDPair
{
	[SerializeField]
	private string id;

	[SerializeField]
	private float delayChange;

	[SerializeField]
	private AudioClip clip;

	public string Id
	{
		get
		{
			return id;
		}
	}

	public float DelayChange
	{
		get
		{
			return delayChange;
		}
	}

	public AudioClip Clip
	{
		get
		{
			return clip;
		}
	}
}
public class PooledIDSoundPlayer : PooledSoundPlayer, IIDSoundPlayer 
{
	[SerializeField]
	private List<SoundIDPair> sounds;

	private Dictionary<string, ClipInfo> clips;
	private Dictionary<string, ClipInfo> Clips
	{
		get 
		{
			if (clips == null)
			{
				clips = new Dictionary<string, ClipInfo>();
				
				for (int i = 0; i < sounds.Count; ++i)
				{
					if (clips.ContainsKey(sounds[i].Id))
						Debug.LogError("The same key already exists");
					else if (sounds[i].Clip == null)
						Debug.LogError("Clip should not be null");
					else
						clips.Add(sounds[i].Id, new ClipInfo()
						{
							clip = sounds[i].Clip,
							additionalDelay = sounds[i].DelayChange
						});
				}
			}

			return clips;
		}
	}

	public void PlaySound(string id, float delay, float volume)
	{
		ClipInfo clipInfo;
		if (!Clips.TryGetValue(id, out clipInfo))
			return;

		StartCoroutine(StartPlaying(clipInfo.clip, delay + clipInfo.additionalDelay, volume));
	}

	private class ClipInfo
	{
		public float additionalDelay;
		public AudioClip clip;
	}
}
