/*
 * Plays a playlist through the attached AudioSource and moves to another clip whenever one
 * finishes. A WaitForEnd coroutine watches playback; Next and Previous start a Switch coroutine
 * that may play a switch sound before changing clips, and switchCoroutine stops the watcher from
 * also advancing. Stop and Pause end every coroutine, the watcher included.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundPlayer : MonoBehaviour
{
    [SerializeField]
    private AudioClip switchSound;
    
    [SerializeField]
    private List<AudioClip> playlist;

    private AudioSource source;

    private Coroutine switchCoroutine;

    [SerializeField]
    private bool randomOrder = true;

    /// <summary>
    /// Starts at -1 before any pick, so the first sequential pick lands on index 0.
    /// </summary>
    private int current = -1;

    [SerializeField]
    private bool isEnabled;

    private void Start()
    {
        if (isEnabled)
            Play();
    }

    private AudioClip Get(bool next)
    {
        if (playlist.Count == 0)
            return null;

        if (randomOrder)
        {
            // Random order can pick the same clip again.
            current = Random.Range(0, playlist.Count);
        }
        else
        {
            // Mathf.Repeat wraps both ways: with 4 clips, next from 3 gives 0, previous from 0
            // gives 3, and previous from -1 gives 2.
            current =  (int)Mathf.Repeat(next ? current + 1 : current - 1, playlist.Count);
        }
        return playlist[current];
    }

    public AudioSource Source
    {
        get
        {
            if(source == null)
            {
                source = GetComponent<AudioSource>();
            }
            return source;
        }
    }

    public void Play()
    {
        // Restarts the watcher from scratch and drops any pending manual switch.
        StopAllCoroutines();
        switchCoroutine = null;

        StartCoroutine(WaitForEnd());
        // Resumes the existing clip; a new clip is picked only when none is set.
        if(Source.clip == null)
        {
            Source.clip = Get(true);
        }
        Source.Play();
    }

    public void Next()
    {
        Play();
        if(switchCoroutine != null)
        {
            StopCoroutine(switchCoroutine);
            switchCoroutine = null;
        }
        switchCoroutine = StartCoroutine(Switch(true, true));
    }

    public void Stop()
    {
        StopAllCoroutines();
        Source.Stop();
    }

    public void Pause()
    {
        StopAllCoroutines();
        Source.Pause();
    }

    public void Previous()
    {
        Play();
        if(switchCoroutine != null)
        {
            StopCoroutine(switchCoroutine);
            switchCoroutine = null;
        }
        switchCoroutine = StartCoroutine(Switch(false, true));
    }

    private IEnumerator WaitForEnd()
    {
        while(true)
        {
            // Waits for playback to start and then to end, so a clip that has not started yet is
            // not taken as finished.
            while(!Source.isPlaying)
            {
                yield return null;
            }
            while (Source.isPlaying)
            {
                yield return null;
            }
            // Skipped while a manual switch is running, so only one path changes the clip.
            if(switchCoroutine == null)
                yield return StartCoroutine(Switch(true, false));
        }
    }


    private IEnumerator Switch(bool next, bool playSwitchSound)
    {
        if(switchSound != null && playSwitchSound)
        {
            Source.clip = switchSound;
            Source.Play();
            while(!Source.isPlaying)
            {
                yield return null;
            }
            while(Source.isPlaying)
            {
                yield return null;
            }
        }

        var clip = Get(next);
        Source.Stop();
        Source.clip = clip;
        Source.Play();
        switchCoroutine = null;
    }
}
