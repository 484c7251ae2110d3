/*
 * Adds training controls to the player controller: reset, record and playback actions are bound to
 * handlers acting on the opponent's EHTrainingController, fetched from the training game state in
 * Start. While that controller records, TickInput hands this player's buffered input to it each
 * frame and writes None as this player's own input, so the player's presses move the opponent's
 * character. IsRecording is set only from the opponent's OnRecordingStateUpdated events, not from
 * the button press.
 */
using UnityEngine;
using UnityEngine.InputSystem;
namespace VeldeTra.Training
{
    public class EHPlayerControllerTraining : EHPlayerController
    {
        private const string TrainingResetName = "TrainingReset";

        private const string TrainingRecordStartEnd = "TrainingRecord";
        private const string TrainingPlayback = "TrainingPlayback";

        private EHTrainingController OpponentTrainingController;

        private bool IsRecording;

        protected override void Start()
        {
            base.Start();

            // Outside a training game state OpponentTrainingController stays null; the button
            // handlers check it first, and TickInput uses it only once IsRecording has been set by
            // its event.
            if(EHGameInstance.Instance.GameState is EHTrainingGameState TGameState )
            {
                OpponentTrainingController = TGameState.GetTrainingController();
                if(OpponentTrainingController)
                {
                    OpponentTrainingController.OnRecordingStateUpdated += OnRecordingStateUpdated;
                }
            }
        }

        protected override void InitializePlayerInputs()
        {
            base.InitializePlayerInputs();
            InputAction ResetTraining = InGamePlayerInput.FindAction(TrainingResetName);
            InputAction RecordTraining = InGamePlayerInput.FindAction(TrainingRecordStartEnd);
            InputAction PlaybackTraining = InGamePlayerInput.FindAction(TrainingPlayback);

            ResetTraining.started += OnTrainingResetPressed;
            RecordTraining.started += OnTrainingRecordPressed;
            PlaybackTraining.started += OnTrainingPlaybackPressed;
        }

        protected override void UninitializePlayerInputs()
        {
            base.UninitializePlayerInputs();
            InputAction ResetTraining = InGamePlayerInput.FindAction(TrainingResetName);
            InputAction RecordTraining = InGamePlayerInput.FindAction(TrainingRecordStartEnd);
            InputAction PlaybackTraining = InGamePlayerInput.FindAction(TrainingPlayback);

            ResetTraining.started -= OnTrainingResetPressed;
            RecordTraining.started -= OnTrainingRecordPressed;
            PlaybackTraining.started -= OnTrainingPlaybackPressed;
        }

        /// <summary>
        /// Resets the round, with the held direction choosing spawn placement: up flips spawn
        /// positions, down picks Center, otherwise left or right picks that side; e.g. up-left
        /// flips and picks Left, down-left picks only Center, and neutral just resets.
        /// </summary>
        private void OnTrainingResetPressed(InputAction.CallbackContext context)
        {
            // Ignored whenever the opponent's recording state is not None, such as during
            // recording or playback.
            if(OpponentTrainingController && OpponentTrainingController.RecordingState != ERecordingState.None)
            {
                return;
            }

            if(EHGameInstance.Instance.GameState.r_MatchState != EHGameState.EMatchState.InMatch)
            {
                return;
            }

            // These checks guard the cast below, which would throw InvalidCastException for any
            // other game mode.
            if(EHGameInstance.Instance.GameMode == null || EHGameInstance.Instance.GameMode is not EHTrainingGameMode)
            {
                Debug.LogWarning("Invalid GameMode Used for this functionality");
                return;
            }

            EHTrainingGameMode TrainingGameMode = (EHTrainingGameMode)EHGameInstance.Instance.GameMode;
            int VerticalAxis = GetVerticalAxis();
            int HorizontalAxis = GetHorizontalAxis();

            if(VerticalAxis > 0)
            {
                TrainingGameMode.FlipSpawnPositions();
            }

            if (VerticalAxis < 0)
            {
                TrainingGameMode.SetTrainingSpawnRegion(ESpawnRegion.Center);
            }
            else if (HorizontalAxis < 0)
            {
                TrainingGameMode.SetTrainingSpawnRegion(ESpawnRegion.Left);
            }
            else if(HorizontalAxis > 0)
            {
                TrainingGameMode.SetTrainingSpawnRegion(ESpawnRegion.Right);
            }

            TrainingGameMode.ResetGameForRound(true);
        }

        /// <summary>
        /// While recording, CachedButtonInput goes to the opponent, this player's own input at the
        /// current frame becomes None, and the base tick is skipped; e.g. holding Light records
        /// Light for the opponent while this character receives no input.
        /// </summary>
        public override void TickInput()
        {
            if(IsRecording)
            {
                OpponentTrainingController.UpdateRecordedInput(CachedButtonInput);
                AssignTrueButtonInputAtFrame(CurrentFrame, EHBaseController.EButtonInput.None);
                return;
            }
            base.TickInput();
        }

        /// <summary>
        /// Toggles recording: None starts it, Recording ends it, and any other state such as
        /// Playback ignores the press; there is no match-state check here, only in
        /// OnTrainingRecordStarted.
        /// </summary>
        private void OnTrainingRecordPressed(InputAction.CallbackContext Context)
        {
            if(OpponentTrainingController)
            { 
                if(OpponentTrainingController.RecordingState == ERecordingState.None)
                {
                    OpponentTrainingController.BeginRecording();
                }
                else if(OpponentTrainingController.RecordingState == ERecordingState.Recording)
                {
                    OpponentTrainingController.EndRecording();
                }
            }
        }

        /// <summary>
        /// Toggles playback mid-match only: None starts it, Playback stops it; BeginPlayback itself
        /// refuses when no recording exists.
        /// </summary>
        private void OnTrainingPlaybackPressed(InputAction.CallbackContext Context)
        {
            if(EHGameInstance.Instance.GameState.r_MatchState != EHGameState.EMatchState.InMatch)
            {
                return;
            }  

            if (OpponentTrainingController)
            {
                if (OpponentTrainingController.RecordingState == ERecordingState.None)
                {
                    OpponentTrainingController.BeginPlayback();
                }
                else if (OpponentTrainingController.RecordingState == ERecordingState.Playback)
                {
                    OpponentTrainingController.EndPlayback();
                }
            }
        }

        /// <summary>
        /// Acts only on transitions: Recording while not recording starts forwarding, None while
        /// recording stops it, and Playback changes nothing.
        /// </summary>
        private void OnRecordingStateUpdated(ERecordingState NewRecordingState)
        {
            if(IsRecording && NewRecordingState == ERecordingState.None)
            {
                OnTrainingRecordEnded();
            }

            if(!IsRecording && NewRecordingState == ERecordingState.Recording)
            {
                OnTrainingRecordStarted();
            }
        }

        private void OnTrainingRecordStarted()
        {
            // Outside a match the event is ignored, so the opponent can be in Recording while
            // IsRecording stays false and no input is forwarded.
            if (EHGameInstance.Instance.GameState.r_MatchState != EHGameState.EMatchState.InMatch)
            {
                return;
            }
            AssignTrueButtonInputAtFrame(CurrentFrame, EHBaseController.EButtonInput.None);
            IsRecording = true;
        }

        private void OnTrainingRecordEnded()
        {
            IsRecording = false;
        }
    }
}
