// Plays the game's sounds by name: clips from its list (or Resources "Sounds"), through a small pool of AudioSources on the manager, placed at a transform when one is given.
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    [SerializeField]
    private List<AudioClip> clips;
    [SerializeField]
    private string defaultItemClip = "useItem";
    [SerializeField]
    private int maxSources = 16;

    /// <summary>
    /// Filled on the first lookup that misses the serialized list, then cached. Clips added to
    /// Resources "Sounds" after that are not seen.
    /// </summary>
    private AudioClip[] resourceClips;
    private readonly List<AudioSource> sources = new List<AudioSource>();
    /// <summary>
    /// Round-robin index, used only when the pool is full and every source is playing.
    /// </summary>
    private int nextSource;
    private bool muted;

    /// <summary>
    /// The serialized list is searched before Resources and matched by asset name, so a listed clip
    /// hides a Resources clip of the same name. A null or empty id returns null without loading
    /// anything.
    /// </summary>
    public AudioClip GetClip(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;

        if (clips != null)
        {
            for (int i = 0; i < clips.Count; i++)
            {
                if (clips[i] != null && clips[i].name == id)
                    return clips[i];
            }
        }

        if (resourceClips == null)
            resourceClips = Resources.LoadAll<AudioClip>("Sounds");

        for (int i = 0; i < resourceClips.Length; i++)
        {
            if (resourceClips[i] != null && resourceClips[i].name == id)
                return resourceClips[i];
        }

        return null;
    }

    public string GetClipName(string itemClassName)
    {
        // Falls back to defaultItemClip when no clip matches. For example, "Rifle" with no "Rifle"
        // clip yields "useItem"; whether that clip exists is not checked here.
        return GetClip(itemClassName) != null ? itemClassName : defaultItemClip;
    }

    /// <summary>
    /// Only sees sources from this manager's pool, matched by clip name.
    /// </summary>
    public bool isPlaying(string id)
    {
        for (int i = 0; i < sources.Count; i++)
        {
            AudioSource source = sources[i];
            if (source != null && source.isPlaying && source.clip != null && source.clip.name == id)
                return true;
        }

        return false;
    }

    public void PlaySound(string id)
    {
        AudioSource source;
        PlaySound(null, GetNamedClip(id), out source);
    }

    public void PlaySound(AudioClip clip)
    {
        AudioSource source;
        PlaySound(null, clip, out source);
    }

    public void PlaySound(Transform at, string id)
    {
        AudioSource source;
        PlaySound(at, GetNamedClip(id), out source);
    }

    public void PlaySound(Transform at, AudioClip clip)
    {
        AudioSource source;
        PlaySound(at, clip, out source);
    }

    public void PlaySound(Transform at, string id, out AudioSource source)
    {
        PlaySound(at, GetNamedClip(id), out source);
    }

    public void MuteSound(bool state)
    {
        muted = state;

        // Muting stops what is playing. Unmuting only lets later calls play; stopped sounds are
        // not resumed.
        if (!muted)
            return;

        for (int i = 0; i < sources.Count; i++)
        {
            if (sources[i] != null && sources[i].isPlaying)
                sources[i].Stop();
        }
    }

    private AudioClip GetNamedClip(string id)
    {
        AudioClip clip = GetClip(id);

        if (clip == null)
            Debug.LogWarning("AudioManager: no clip named " + id);

        return clip;
    }

    /// <summary>
    /// Every public PlaySound ends here. source stays null when the clip is missing or sound is
    /// muted, so callers of the out overload must check it.
    /// </summary>
    private void PlaySound(Transform at, AudioClip clip, out AudioSource source)
    {
        source = null;

        if (clip == null || muted)
            return;

        source = GetFreeSource();
        // The position is copied once at start, so the source does not follow a moving transform.
        // Without a transform, the sound plays at the manager's own position.
        source.transform.position = at != null ? at.position : transform.position;
        source.clip = clip;
        source.Play();
    }

    private AudioSource GetFreeSource()
    {
        // Drops sources whose objects were destroyed before the loop reads isPlaying on them.
        sources.RemoveAll(x => x == null);

        for (int i = 0; i < sources.Count; i++)
        {
            if (!sources[i].isPlaying)
                return sources[i];
        }

        if (sources.Count < maxSources)
        {
            GameObject holder = new GameObject("AudioManager source " + sources.Count);
            holder.transform.SetParent(transform);
            AudioSource created = holder.AddComponent<AudioSource>();
            created.playOnAwake = false;
            sources.Add(created);
            return created;
        }

        // All sources are busy, so the next one is stolen. With 16 sources and nextSource at 15,
        // index 0 is stopped and reused. Because the index advances before use, the first steal
        // takes index 1.
        nextSource = (nextSource + 1) % sources.Count;
        sources[nextSource].Stop();
        return sources[nextSource];
    }
}
