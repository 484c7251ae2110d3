/*
 * Game HUD for a match. At setup it binds each player panel to that player's possessed character
 * and detaches and configures the overlay, then mirrors every match state change into the overlay.
 * Each tick it redraws the round timer from the game state's remaining ticks.
 */
using TMPro;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

namespace VeldeTra.ProjectHolo.UI
{
    public class EHGameHUD : EHBaseHUD
    {
        public EHPlayerUI[] PlayerUIList;
        public TMP_Text TimerText;

        [SerializeField] private EHUIOverlay UIOverlay;
        
        [SerializeField] private EHCinematicUI CinematicUI;

        /// <summary>
        /// Ticks per second, used to turn remaining ticks into seconds.
        /// </summary>
        const int FramesPerSecond = 60;

        public override void InitializeGameHUD(EHMatchConfig gameConfig)
        {
            base.InitializeGameHUD(gameConfig);
            
            for (int i = 0; i < gameConfig.PlayerConfigs.Length; i++)
            {
                // Player configs beyond the number of panels get no panel.
                if (PlayerUIList.Length <= i) continue;

                PlayerUIList[i].SetupCharacterUI(EHGameInstance.Instance.GameState.GetPlayerControllerByIndex(i).PossessedCharacter);
            }

            // The overlay is detached to the scene root before it is configured.
            UIOverlay.transform.SetParent(null);
            UIOverlay.InitializeGameConfig(gameConfig);

            var matchState = EHGameInstance.Instance.GameState.r_MatchState;
            // Passes the current state as both new and old, so the overlay matches the match state
            // before the first change event fires.
            OnMatchStateChanged(matchState, matchState);
            
            EHGameInstance.Instance.GameState.OnCurrentGameStateChanged += OnMatchStateChanged;
        }
        
        public override void TickHUD()
        {
            base.TickHUD();
            
            UpdateTimerText();
        }
        
        void UpdateTimerText()
        {
            // Integer ceiling: 61 ticks gives (61 + 59) / 60 = 2, 60 ticks gives 1, and 0 ticks
            // gives 0.
            int RemainingSeconds = (EHGameInstance.Instance.GameState.TicksRemaining + FramesPerSecond - 1) / FramesPerSecond; // This simplifies to rounding up seconds
            // Values of 1092 seconds or more show ∞; lower values print with at least two digits.
            TimerText.text = RemainingSeconds < 1092
                ? RemainingSeconds.ToString("00")
                : "∞";
        }

        void OnMatchStateChanged(EHGameState.EMatchState MatchState, EHGameState.EMatchState OldState)
        {
            UIOverlay.OnMatchStateChanged(MatchState);
        }

        public EHCinematicUI GetCinematicUI()
        {
            return CinematicUI;
        }
    }
}
