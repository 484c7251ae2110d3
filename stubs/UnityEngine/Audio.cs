// Stand-in for UnityEngine (Unity's engine) audio: nothing is heard; sources and clips hold what the game sets.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public static class AudioSettings
    {
        /** The audio clock: seconds since the start, as the frames run. */
        public static double dspTime => Time.realtimeSinceStartup;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void PlayScheduled(double time)
        {
            Play();
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

namespace UnityEngine.Audio
{
    using System.Collections.Generic;

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }

    /** Keeps each exposed parameter the game sets. */
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            Parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return Parameters.TryGetValue(name, out value);
        }
    }
}
