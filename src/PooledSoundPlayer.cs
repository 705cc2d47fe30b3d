/*
 * Plays clips through a growing pool of child AudioSources, all routed to one mixer group. A
 * request first waits out its delay, then takes a free source, marks it used and plays the clip as
 * a one-shot. Each frame, sources that have stopped playing go back to the free list. The pool
 * grows only when it is empty of free sources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;



public class PooledSoundPlayer: MonoBehaviour, ISoundPlayer
{
    [SerializeField]
    private AudioMixerGroup mixer;

    [SerializeField]
    private int minSoundsCount = 5;

    private List<AudioSource> freeAudioSources = new List<AudioSource>();
    private List<AudioSource> usedAudioSources = new List<AudioSource>();

    private int TotalPoolCount
    {
        get
        {
            return freeAudioSources.Count + usedAudioSources.Count;
        }
    }

    private void ExtendPool()
    {
        if (freeAudioSources.Count != 0)
        {
            Debug.LogError("Not necessary to extend the pool");
            return;
        }

        // The first growth creates minSoundsCount sources, and each later growth doubles the
        // total, for example 5 → 10 → 20. minSoundsCount must be positive, or no source is added
        // and the take that follows throws.
        int len = TotalPoolCount == 0 ? minSoundsCount : TotalPoolCount;

        for (int i = 0; i < len; ++i)
        {
            GameObject sourceObject = new GameObject("Source");
            sourceObject.transform.SetParent(transform);

            AudioSource source = sourceObject.AddComponent<AudioSource>();
            source.outputAudioMixerGroup = mixer;
            // New sources stay silent until asked and never repeat, so a finished one-shot can be
            // detected through isPlaying.
            source.playOnAwake = false;
            source.loop = false;

            freeAudioSources.Add(source);
        }
    }

    private AudioSource TakeFreeSource()
    {
        if (freeAudioSources.Count == 0)
            ExtendPool();

        // Takes from the end of the list so the removal does not shift the remaining items.
        AudioSource source = freeAudioSources[freeAudioSources.Count - 1];

        freeAudioSources.RemoveAt(freeAudioSources.Count - 1);
        usedAudioSources.Add(source);

        return source;
    }

    public void OnSoundEvent(AnimationEvent inEvent)
    {
        // Animation event entry point. The clip comes from the event's object parameter and the
        // volume from its float parameter. An object that is not an AudioClip becomes a null clip.
        PlaySound(inEvent.objectReferenceParameter as AudioClip, 0f, inEvent.floatParameter);
    }

    public void PlaySound(AudioClip clip)
    {
        PlaySound(clip, 0f, 1f);
    }

    public void PlaySound(AudioClip clip, float delay, float volume)
    {
        StartCoroutine(StartPlaying(clip, delay, volume));
    }

    protected IEnumerator StartPlaying(AudioClip clip, float delay, float volume)
    {
        float startTime = Time.time;

        // Time.time is scaled time, so the wait stretches with the time scale and does not advance
        // while the game is paused at zero scale.
        while ((Time.time - startTime) < delay)
        {
            yield return null;
        }

        // A source is claimed only after the delay, so delayed sounds do not hold pool entries
        // while they wait.
        AudioSource source = TakeFreeSource();

        source.PlayOneShot(clip, volume);
    }

    void Update()
    {
        for (int i = usedAudioSources.Count - 1; i >= 0; --i)
        {
            AudioSource source = usedAudioSources[i];

            if (!source.isPlaying)
            {
                usedAudioSources.Remove(source);
                freeAudioSources.Add(source);
            }
        }
    }
}
