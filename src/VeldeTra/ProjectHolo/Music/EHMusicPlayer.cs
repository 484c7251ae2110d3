/*
 * When it starts, plays the first clip of a per-scene music set on the shared music player, or
 * stops the music if the set is empty. It also follows match state changes and lowers the volume
 * while the game is paused.
 */
using VeldeTra.ProjectHolo.CharacterComponent;
using UnityEngine;

namespace VeldeTra.ProjectHolo.Music
{
    public class EHMusicPlayer : MonoBehaviour
    {
        [SerializeField]
        private double ScheduledTimeDelay;

        [SerializeField]
        private AudioClip[] MusicSet;

        private int CurrentSetIndex;
        
        private AudioSource Source;
        
        private void Start()
        {
            // Without a game instance, neither the state subscription nor any music change
            // happens.
            if (EHGameInstance.Instance == null)
            {
                return;
            }

            if (EHGameInstance.Instance.GameState)
            {
                EHGameInstance.Instance.GameState.OnCurrentGameStateChanged += OnGameStateChanged;
            }
            
            if (MusicSet.Length > 0)
            {
                EHGlobalMusicPlayer.Instance.BeginPlayMusic(MusicSet[0], ScheduledTimeDelay);
            }
            else
            {
                EHGlobalMusicPlayer.Instance.StopMusic();
            }
        }

        /// <summary>
        /// Unsubscribes when destroyed so the game state stops calling into this object; both the
        /// game instance and its state are checked before touching the event.
        /// </summary>
        private void OnDestroy()
        {
            if (EHGameInstance.Instance && EHGameInstance.Instance.GameState)
            {
                EHGameInstance.Instance.GameState.OnCurrentGameStateChanged -= OnGameStateChanged;
            }
        }

        private void OnGameStateChanged(EHGameState.EMatchState MatchState, EHGameState.EMatchState OldMatchState)
        {
            // Paused drops the volume to 0.4; any other state, including leaving the pause,
            // restores full volume.
            if (MatchState == EHGameState.EMatchState.GamePaused)
            {
                EHGlobalMusicPlayer.Instance.SetAudioSourceVolume(0.4f);    
                return;
            }
            
            EHGlobalMusicPlayer.Instance.SetAudioSourceVolume(1);
        }
    }
}
