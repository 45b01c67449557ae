// Stand-in for Unity's audio: AudioClip (a blank placeholder with a name and a length),
// AudioSource (isPlaying stays true for the clip's length after Play or PlayOneShot, and honours
// Pause, UnPause, Stop, mute, volume, pitch and loop), AudioListener, and the AudioMixer, which keeps
// its exposed float parameters. No sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioDataLoadState { Loaded = 2 }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        /// <summary>
        /// Always Loaded in this stub, while Unity's also reports unloaded, loading and failed
        /// states.
        /// </summary>
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;

        float endTime = -1f;        // when what is playing ends; -1 when nothing plays
        float pausedLeft = -1f;     // time left while paused
        bool looping;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }

        static float Now { get { return Time.unscaledTime; } }

        float Length(AudioClip c) { return c == null ? 0f : c.length / Mathf.Max(0.01f, Mathf.Abs(m_Pitch)); }

        public bool isPlaying
        {
            get
            {
                if (pausedLeft >= 0f || endTime < 0f) return false;
                return looping || Now < endTime;
            }
        }

        public void Play()
        {
            if (m_Clip == null) return;
            pausedLeft = -1f;
            looping = m_Loop;
            endTime = Now + Length(m_Clip);
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        /// <summary>
        /// volumeScale is ignored here, unlike Unity, which scales the one-shot's loudness by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            if (pausedLeft >= 0f) { pausedLeft = Mathf.Max(pausedLeft, Length(clip)); return; }
            endTime = Mathf.Max(isPlaying ? endTime : Now, Now + Length(clip));
        }

        public void Stop() { endTime = -1f; pausedLeft = -1f; looping = false; }

        public void Pause()
        {
            if (isPlaying) pausedLeft = endTime - Now;
        }

        public void UnPause()
        {
            if (pausedLeft < 0f) return;
            endTime = Now + pausedLeft;
            pausedLeft = -1f;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        static float listenerVolume = 1f;
        public static float volume { get { return listenerVolume; } set { listenerVolume = value; } }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Any name is kept and true returned in this stub, while Unity returns false for a
        /// parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }

        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
    }
}
