/*
 * Adapts the local game mode for training. Before the match loads, an empty player slot receives
 * the training bot and human controllers are swapped for the training player controller. Spawns
 * use a chosen region that can be mirrored, and the simulation is slowed by running the base game
 * frame only on every Nth fixed update. N follows the user's training time scale through an event
 * that InitializeGameMode subscribes and OnDestroy removes.
 */
using UnityEngine;
using VeldeTra.ProjectHolo;

namespace VeldeTra.Training
{
    public class EHTrainingGameMode : EHLocalGameMode
    {
        [SerializeField]
        private EHTrainingController TrainingController;
        [SerializeField]
        private EHPlayerControllerTraining TrainingPlayerController;
        [SerializeField]
        private bool DontOverrideTrainingController;
        private ETrainingTimeScale TimeScale;

        /// <summary>
        /// Divisor for UpdateGameFrame: 1 runs every fixed update, 4 runs one in four.
        /// </summary>
        private int FrameTimeScale = 1;
        /// <summary>
        /// Counts fixed updates, including the ones UpdateGameFrame skips.
        /// </summary>
        private int TrainingFramesPassed;

        [SerializeField]
        private EHTrainingHitbox TrainingHitbox;
        [SerializeField]
        private EHTrainingCollider2D TrainingCollider;
        [SerializeField]
        private EHTrainingHitstunMeter TrainingHitstunMeter;
        
        private ESpawnRegion TrainingSpawnRegion;
        private bool IsSpawnFlipped = false;

        public override void InitializeGameMode(FWorldSettings WorldSettings)
        {
            base.InitializeGameMode(WorldSettings);

            EHGameUserSettings UserSettings = EHGameInstance.Instance.GetGameUserSettings();
            SetTrainingGameModeTimeScale(UserSettings.GetTrainingTimeScale());

            // Re-reads the time scale whenever training options change.
            UserSettings.OnTrainingOptionsChanged += OnTrainingGameUserSettingsChanged;
        }

        public void SetTrainingSpawnRegion(ESpawnRegion Region)
        {
            this.TrainingSpawnRegion = Region;
        }

        public void FlipSpawnPositions()
        {
            IsSpawnFlipped = !IsSpawnFlipped; 
        }

        public void OnDestroy()
        {
            if (EHGameInstance.Instance)
            {
                EHGameUserSettings UserSettings = EHGameInstance.Instance.GetGameUserSettings();
                // Unity object check, so a destroyed settings object skips the unsubscribe.
                if (UserSettings)
                {
                    UserSettings.OnTrainingOptionsChanged -= OnTrainingGameUserSettingsChanged;
                }
            }
        }

        protected override void FixedUpdate()
        {
            TrainingFramesPassed++;
            base.FixedUpdate();
        }

        protected override void LoadFromMatchConfig(EHMatchConfig gameConfig, FWorldSettings WorldSettings)
        {
            // Checks run in order: with no device at all the bot takes player 2; otherwise it
            // takes whichever slot lacks a device, and both slots filled leaves the config as is.
            if (!DontOverrideTrainingController) 
            {
                // if neither player has an input device, player 2 becomes the training controller
                if (EHGameInstance.Instance.Player1InputDevice == null && EHGameInstance.Instance.Player2InputDevice == null)
                {
                    gameConfig.PlayerConfigs[1].CharacterController = TrainingController;
                }
                // or if the player 1 slot is open create training controller here
                else if (EHGameInstance.Instance.Player1InputDevice == null)
                {
                    gameConfig.PlayerConfigs[0].CharacterController = TrainingController;
                }
                // or if the player 2 slot is open create training controller here
                else if (EHGameInstance.Instance.Player2InputDevice == null)
                {
                    gameConfig.PlayerConfigs[1].CharacterController = TrainingController;
                }
            }

            // Runs after the bot assignment, so every remaining slot whose controller is an
            // EHPlayerController is swapped for the training player controller.
            for (int i = 0; i < gameConfig.PlayerConfigs.Length; i++)
            {
                if (gameConfig.PlayerConfigs[i].CharacterController is EHPlayerController)
                {
                    gameConfig.PlayerConfigs[i].CharacterController = TrainingPlayerController;
                }
            }

            base.LoadFromMatchConfig(gameConfig, WorldSettings);
        }

        protected override FSpawnPointData GetSpawnPointData()
        {
            // Uses the region set by SetTrainingSpawnRegion, or the enum default until one is set,
            // mirrored when FlipSpawnPositions was called an odd number of times.
            return GameWorldSettings.GetSpawnPointDataByRegion(TrainingSpawnRegion, IsSpawnFlipped);
        }

        public override void UpdateGameFrame()
        {
            // Example: with FrameTimeScale 4, the base frame runs on counts 4, 8, 12 and so on,
            // giving quarter speed.
            if (TrainingFramesPassed % FrameTimeScale == 0)
            {
                base.UpdateGameFrame();
            }
        }

        public EHTrainingHitbox GetTrainingHitboxSprite()
        {
            return TrainingHitbox;
        }

        public EHTrainingCollider2D GetTrainingColliderSprite()
        {
            return TrainingCollider;
        }

        public EHTrainingHitstunMeter GetTrainingHitstunMeter()
        {
            return TrainingHitstunMeter;
        }

        private void SetTrainingGameModeTimeScale(ETrainingTimeScale TimeScale)
        {
            // Early exit to prevent spamming updates
            if (this.TimeScale == TimeScale)
            {
                return;
            }

            this.TimeScale = TimeScale;

            // Values not listed leave FrameTimeScale unchanged.
            switch (TimeScale)
            {
                case ETrainingTimeScale.Scale_1:
                    FrameTimeScale = 1;
                    break;
                case ETrainingTimeScale.Scale_2:
                    FrameTimeScale = 2;
                    break;
                case ETrainingTimeScale.Scale_4:
                    FrameTimeScale = 4;
                    break;
            }
        }

        public void OnTrainingGameUserSettingsChanged()
        {
            EHGameUserSettings UserSettings = EHGameInstance.Instance.GetGameUserSettings();
            SetTrainingGameModeTimeScale(UserSettings.GetTrainingTimeScale());
        }
    }
}
