// Stand-in for Unity's audio (AudioClip, AudioSource, UnityEngine.Audio mixer types): nothing is heard; a source plays for its clip's length in unscaled time (playOnAwake is kept but never auto-plays).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] AudioMixerGroup m_OutputMixerGroup;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] float m_SpatialBlend;

        bool playing;
        bool paused;
        float startedAt;   // unscaled time at which position 0 of the clip played
        float oneShotEnd = float.NegativeInfinity;
        float pausedPosition;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputMixerGroup; } set { m_OutputMixerGroup = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = Mathf.Clamp01(value); } }

        static float Now { get { return Time.unscaledTime; } }

        /// <summary>
        /// Negative pitch counts as its size, so playback runs forward, where Unity plays the clip
        /// backwards; a pitch of 0 becomes a tiny rate, so the clip practically never ends.
        /// </summary>
        float Rate { get { return Math.Abs(m_Pitch) > 1e-6f ? Math.Abs(m_Pitch) : 1e-6f; } }

        bool ClipPlaying
        {
            get
            {
                if (!playing || m_Clip == null) return false;
                if (paused) return true;
                if (m_Loop) return true;
                // Playing until the clip's end has passed; a zero-length clip plays for the frame it started in.
                return Now <= startedAt + m_Clip.length / Rate;
            }
        }

        // A disabled source, or one on an inactive object, stops playing (checked when asked).
        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) { Stop(); return false; }
                return !paused && (ClipPlaying || Now <= oneShotEnd);
            }
        }

        // Playback position in seconds within the clip.
        public float time
        {
            get
            {
                if (!ClipPlaying) return 0f;
                if (paused) return pausedPosition;
                float t = (Now - startedAt) * Rate;
                return m_Loop && m_Clip.length > 0f ? t % m_Clip.length : Math.Min(t, m_Clip.length);
            }
            set
            {
                startedAt = Now - value / Rate;
                pausedPosition = value;
            }
        }

        public void Play()
        {
            if (m_Clip == null || !isActiveAndEnabled) return;
            playing = true;
            paused = false;
            startedAt = Now;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null || !isActiveAndEnabled) return;
            oneShotEnd = Math.Max(oneShotEnd, Now + clip.length / Rate);
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            oneShotEnd = float.NegativeInfinity;
        }

        public void Pause()
        {
            if (!ClipPlaying) return;
            pausedPosition = time;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startedAt = Now - pausedPosition / Rate;
        }

        // As Unity: a temporary "One shot audio" object plays the clip there and is destroyed after it.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.spatialBlend = 1f;
            source.Play();
            Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();

        public AudioMixer() { }

        // The snapshot last transitioned to.
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            // Any name is stored and true is returned; Unity returns false for a parameter that is
            // not exposed.
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }

        // Finds the snapshot with this name, making it on first use.
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            // Unity returns null for a snapshot name it lacks; this makes one.
            AudioMixerSnapshot s;
            if (!snapshots.TryGetValue(name, out s))
            {
                s = new AudioMixerSnapshot(this) { name = name };
                snapshots[name] = s;
            }
            return s;
        }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            // Unity blends the snapshots by weight over time; this switches at once to the
            // heaviest, the first on a tie, so weights {0.3, 0.7} pick the second.
            float best = float.NegativeInfinity;
            for (int i = 0; i < snapshots.Length && i < weights.Length; i++)
                if (weights[i] > best) { best = weights[i]; currentSnapshot = snapshots[i]; }
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixerSnapshot() { }

        public AudioMixerSnapshot(AudioMixer mixer)
        {
            audioMixer = mixer;
        }

        public AudioMixer audioMixer { get; private set; }

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
                audioMixer.currentSnapshot = this;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup() { }

        public AudioMixer audioMixer { get; set; }
    }
}
