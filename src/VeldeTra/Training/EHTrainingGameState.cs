/*
 * Runs the training match state. The match starts in play at once and the remaining time is held
 * constant. Every player begins with full meter, and any player's combo reset refills health,
 * burst and meter for all players. Bot stance, block and wake-up options are mirrored from user
 * settings, and OnTrainingSettingsUpdated fires only when one of them actually changes. The last
 * training controller added is kept for lookup.
 */
using UnityEngine;
using UnityEngine.Events;
using VeldeTra.ProjectHolo;

namespace VeldeTra.Training
{
    public class EHTrainingGameState : EHGameState
    {
        public UnityAction OnTrainingSettingsUpdated;

        public EOpponentBlock BlockType { get; private set; }
        public EOpponentStanceType StanceType { get; private set; }
        public EOpponentAwakeType OpponentAwakeType { get; private set; }

        /// <summary>
        /// Fixed at 65535 so the match clock never counts down.
        /// </summary>
        public override int TicksRemaining => ushort.MaxValue;

        // This field gets cached whenever the Training Controller was added
        private EHTrainingController CachedTrainingController = null;

        public override void InitializeGameState()
        {
            base.InitializeGameState();
            SetMatchState(EMatchState.InMatch, true);

            foreach (EHBaseController PlayerController in PlayerControllers)
            {
                EHPlayerState PlayerState = PlayerController.PlayerState;
                // Subscribed on each player, so a reset by any one of them refreshes every player.
                PlayerState.OnComboCountReset += OnComboCountReset;
                PlayerController.PlayerState.SetMeterToMax();
            }

            EHGameUserSettings UserSettings = EHGameInstance.Instance.GetGameUserSettings();
            UserSettings.OnTrainingOptionsChanged += OnTrainingUserSettingsUpdated;

            // Assigned directly before the refresh below, so UpdateBlockingType sees no change and
            // does not fire the event for blocking; stance and wake-up still do when they differ
            // from their defaults.
            BlockType = UserSettings.GetTrainingBotBlockType();
            OnTrainingUserSettingsUpdated();
        }

        public void OnDestroy()
        {
            if (EHGameInstance.Instance)
            {
                EHGameUserSettings UserSettings = EHGameInstance.Instance.GetGameUserSettings();
                UserSettings.OnTrainingOptionsChanged -= OnTrainingUserSettingsUpdated;
            }
        }

        private void OnComboCountReset()
        {
            foreach (EHBaseController PlayerController in PlayerControllers)
            {
                PlayerController.PossessedCharacter.CharacterDamageComponent.ResetHealthTraining();
                PlayerController.PlayerState.SetBurstToMax();
                PlayerController.PlayerState.SetMeterToMax();
            }
        }

        public void UpdateOpponentStanceType(EOpponentStanceType StanceType)
        {
            // Skips unchanged values so repeated settings events do not re-notify listeners.
            if (this.StanceType == StanceType)
            {
                return;
            }
            this.StanceType = StanceType;
            OnTrainingSettingsUpdated?.Invoke();
        }

        public void UpdateBlockingType(EOpponentBlock BlockType)
        {
            if (this.BlockType == BlockType)
            {
                return;
            }
            this.BlockType = BlockType;
            OnTrainingSettingsUpdated?.Invoke();
        }

        public void UpdateBotAwakeType(EOpponentAwakeType OpponentAwakeType)
        {
            if (this.OpponentAwakeType == OpponentAwakeType)
            {
                return;
            }

            this.OpponentAwakeType = OpponentAwakeType;
            OnTrainingSettingsUpdated?.Invoke();
        }

        public void OnTrainingUserSettingsUpdated()
        {
            EHGameUserSettings UserSettings = EHGameInstance.Instance.GetGameUserSettings();
            UpdateOpponentStanceType(UserSettings.GetTrainingBotStance());
            UpdateBlockingType(UserSettings.GetTrainingBotBlockType());
            UpdateBotAwakeType(UserSettings.GetBotAwakeType());
        }

        public override void AddPlayerController(EHBaseController PlayerController)
        {
            base.AddPlayerController(PlayerController);

            // If more than one training controller is added, the last one wins.
            if (PlayerController is EHTrainingController TrainingController)
            {
                CachedTrainingController = TrainingController;
            }
        }

        public EHTrainingController GetTrainingController()
        {
            return CachedTrainingController;
        }
    }
}
