/*
 * Keeps a single looping music source that other code reaches through a lazily found static
 * instance. It schedules clips on the audio clock after a delay, does not restart a clip that is
 * already playing, and can stop the music or set its volume.
 */
using UnityEngine;

namespace VeldeTra.ProjectHolo.Music
{
    public class EHGlobalMusicPlayer : MonoBehaviour
    {
        private static EHGlobalMusicPlayer instance;

        public static EHGlobalMusicPlayer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = GameObject.FindObjectOfType<EHGlobalMusicPlayer>();
                }

                return instance;
            }
        }

        [SerializeField]
        private AudioClip MusicClip;
        private AudioSource Source;

        private void Awake()
        {
            // Only the first Awake claims the instance and sets up the looping source; any later
            // copy returns early and leaves its Source unset.
            if (instance != null)
            {
                return;
            }
            
            instance = this;
            Source = GetComponent<AudioSource>();
            Source.loop = true;
        }

        public void BeginPlayMusic(AudioClip MusicClip, double ScheduledTimeDelay = 0)
        {
            // Asking for the clip that is already playing does nothing, so the music continues
            // without restarting.
            if (MusicClip == Source.clip && Source.isPlaying)
            {
                return;
            }
            Source.clip = MusicClip;
            // dspTime is the audio system clock, so the delay counts in seconds from now.
            Source.PlayScheduled(AudioSettings.dspTime + ScheduledTimeDelay);
        }

        public void StopMusic()
        {
            Source.Stop();
        }

        public void SetAudioSourceVolume(float Volume)
        {
            Source.volume = Volume;
        }
    }
}
