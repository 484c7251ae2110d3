/*
 * Controls the training opponent, either from the training settings or from recorded player input.
 * Normally its input is ButtonInput: the stance setting sets it, OnCharacterWasHit may turn it
 * into a block, and when hitstun ends a wake-up action or a scripted super motion is written into
 * the frame inputs. RecordingState changes only through SetRecordingState, which raises
 * OnRecordingStateUpdated; recording stores one input per frame and playback writes them back,
 * both indexed by frames since RecordingStartFrame.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.Events;


namespace VeldeTra.Training
{
    public class EHTrainingController : EHBaseController
    {
        /// <summary>
        /// Window length in ticks, set when hitstun ends: BlockFirst refuses to block while its
        /// timer is positive, BlockAfterFirst blocks only while its timer is positive; Tick counts
        /// both down.
        /// </summary>
        private const int BlockFirstTimeToWait = 20;
        private int BlockFirstTimer;

        private EButtonInput ButtonInput;

        private const int FramesToWaitForBurst = 30;
        private int BurstFrame = -1;

        private ushort LastHitFrame;
        private int BlockAfterHitTimer;

        /// <summary>
        /// Ticks left in a scripted super; while positive TickInput skips the base tick so the
        /// written motion plays out, and reaching zero re-applies the settings.
        /// </summary>
        private int SuperTimer;

        private int Temp_WaitTimeForFireball;

        private const int MaxRecordingLength = 600;
        public ERecordingState RecordingState { get; private set; }
        public UnityAction<ERecordingState> OnRecordingStateUpdated;

        private FRecordingData RecordingData;
        private int RecordingStartFrame;


        /// <summary>
        /// RecordingLength counts the valid slots of ControllerInputs and stays 0 until
        /// EndRecording, so a recording in progress cannot be played.
        /// </summary>
        struct FRecordingData
        {
            public int RecordingLength;
            public EButtonInput[] ControllerInputs;
        }

        

        /// <summary>
        /// Applies settings once, then again whenever settings change or a round resets; the
        /// current game state must be an EHTrainingGameState for GetTrainingGameState's cast.
        /// </summary>
        protected void Start()
        {
            OnTrainingSettingsSet();
            EHTrainingGameState TGameState = GetTrainingGameState();
            TGameState.OnTrainingSettingsUpdated += OnTrainingSettingsSet;
            TGameState.OnResetRound += OnResetTraining;
        }

        /// <summary>
        /// Skips the base input tick during recording or playback, when inputs are written per
        /// frame, and during a super; e.g. SuperTimer 8 skips eight calls and the eighth re-applies
        /// settings.
        /// </summary>
        public override void TickInput()
        {
            
            if(RecordingState != ERecordingState.None)
            {                
                return;
            }

            if (SuperTimer > 0)
            {
                SuperTimer--;

                if(SuperTimer == 0)
                {
                    OnTrainingSettingsSet();
                }
                return;
            }
            base.TickInput();
        }

        private void PerformActionForFrames(EButtonInput ActionToPerform, int DelayFrames = 0)
        {
            AssignButtonInputAtFrame(CurrentFrame + DelayFrames, ActionToPerform);
        }

        /// <summary>
        /// Playback writes one recorded input per frame and ends once the index reaches
        /// RecordingLength, e.g. a 120-frame recording plays indexes 0 to 119; block timers count
        /// down on all other ticks.
        /// </summary>
        public override void Tick()
        {
            base.Tick();

            if(RecordingState == ERecordingState.Playback)
            {
                int RecordingIndex = GetRecordingIndex();
                if(RecordingIndex >= RecordingData.RecordingLength)
                {
                    EndPlayback();
                    return;
                }
                AssignTrueButtonInputAtFrame(CurrentFrame, RecordingData.ControllerInputs[RecordingIndex]);
                return;
            }

            if(BlockFirstTimer > 0)
            {
                BlockFirstTimer--;
            }

            if(BlockAfterHitTimer > 0)
            {
                BlockAfterHitTimer--;
            }
        }

        public override void OnCharacterWasPossessed()
        {
            EHCharacterDamageableComponent DamageComponent = PossessedCharacter.CharacterDamageComponent;
            DamageComponent.OnCharacterHitEarly += OnCharacterWasHit;

            EHEffectManagerComponent EffectComponent = PossessedCharacter.EffectManagerComponent;
            EffectComponent.r_OnEffectRemoved += OnHitstunEffectRemoved;
        }

        private void OnResetTraining()
        {
            OnTrainingSettingsSet();
        }

        public void OnTrainingSettingsSet()
        {
            EHTrainingGameState TrainingGameState = GetTrainingGameState();

            // Writes None into the previous frame's true input, e.g. frame 199 when the game state
            // is at 200.
            AssignTrueButtonInputAtFrame(TrainingGameState.r_CurrentFrame - 1, EButtonInput.None);

            ButtonInput = EButtonInput.None;
            switch (TrainingGameState.StanceType)
            {
                case EOpponentStanceType.Crouching:
                    ButtonInput = EButtonInput.Down;
                    break;
                case EOpponentStanceType.Jumping:
                    ButtonInput = EButtonInput.Up;
                    break;
            }


        }

        public void OnCharacterWasHit(FHitData HitData)
        {
            // Hit reactions are skipped during recording and playback, when inputs are written per
            // frame.
            if(RecordingState != ERecordingState.None)
            {
                return;
            }

            // Moves BurstFrame 30 frames past a hit only once the previous BurstFrame has passed;
            // e.g. hits at frames 100 and 110 both leave it at 130.
            if(BurstFrame < EHGameInstance.Instance.GameState.r_CurrentFrame)
            {
                BurstFrame = EHGameInstance.Instance.GameState.r_CurrentFrame + FramesToWaitForBurst;
            }
            EHTrainingGameState TrainingGameState = GetTrainingGameState();
            // With BlockType None no block is made, though BurstFrame has already been updated.
            if(TrainingGameState.BlockType == EOpponentBlock.None)
            {
                return;
            }
            EHBaseController OpponentController = GetOpponentController();

            if(!OpponentController)
            {
                Debug.LogWarning("Opponent Controller Not Found...");
                return;
            }


            // Blocks under BlockAll, under BlockFirst once the post-hitstun timer has run out, and
            // under BlockAfterFirst while it is still open; e.g. with BlockFirst a hit 10 ticks
            // after hitstun ended is taken and one 25 ticks after is blocked.
            if (TrainingGameState.BlockType == EOpponentBlock.BlockAll || (TrainingGameState.BlockType == EOpponentBlock.BlockFirst && BlockFirstTimer <= 0) || (TrainingGameState.BlockType == EOpponentBlock.BlockAfterFirst && BlockAfterHitTimer > 0))
            {
                FVector2 OpponentCharacterPosition = OpponentController.PossessedCharacter.r_Position;


                // True when this character's X is larger; the chosen direction then points away
                // from the opponent, and equal X picks Left.
                bool bOnRight = (PossessedCharacter.r_Position.X - OpponentCharacterPosition.X) > 0;

                ButtonInput = CurrentInput;

                ButtonInput |= bOnRight ? EButtonInput.Right : EButtonInput.Left;

                // Low attacks add Down; other heights keep only Up, Left, Right and the four
                // listed attack buttons, e.g. Down|Right becomes Right.
                if (HitData.AttackHeight == EAttackHeight.Low)
                {
                    ButtonInput |= EButtonInput.Down;
                }
                else
                {
                    ButtonInput &= (EButtonInput.Up | EButtonInput.Left | EButtonInput.Right | EButtonInput.Light | EButtonInput.Medium | EButtonInput.Heavy | EButtonInput.Special);
                }
                if (CurrentInput == ButtonInput)
                {
                    return;
                }
                // Schedules the input at the current frame and also sends it at once to the
                // character's input component as a press.
                AssignButtonInputAtFrame(CurrentFrame, ButtonInput);
                PossessedCharacter.CharacterInputComponent.OnPressedInputEvent(ButtonInput);
            }
            
        }

        protected override EButtonInput GetCurrentInputState()
        {
            return ButtonInput;
        }

        private EHTrainingGameState GetTrainingGameState()
        {
            return (EHTrainingGameState)EHGameInstance.Instance.GameState;
        }

        /// <summary>
        /// When hitstun ends, picks a wake-up action, opens the BlockFirst or BlockAfterFirst
        /// window, re-applies the stance, and writes stance plus action into recent frames.
        /// </summary>
        private void OnHitstunEffectRemoved(EEffectType EffectType)
        {
            if(RecordingState != ERecordingState.None)
            {
                return;
            }

            if(EffectType != EEffectType.HitStun)
            {
                return;
            }


            EButtonInput ResultingAction = EButtonInput.None;
            EHTrainingGameState TrainingGameState = GetTrainingGameState();

            switch (TrainingGameState.OpponentAwakeType)
            {
                case EOpponentAwakeType.Attack:
                    ResultingAction = EButtonInput.Light;
                    break;
                case EOpponentAwakeType.Grab:
                    ResultingAction = EButtonInput.Light | EButtonInput.Special;
                    break;
                case EOpponentAwakeType.Burst:
                    ResultingAction = EButtonInput.FaceButtons;
                    break;
                case EOpponentAwakeType.BackStep:
                    EHBaseController OpponentController = GetOpponentController();
                    bool bOnRight = (PossessedCharacter.r_Position.X - OpponentController.PossessedCharacter.r_Position.X) > 0;
                    // Block plus the direction away from the opponent, by the same rule as
                    // blocking on hit.
                    ResultingAction = EButtonInput.Block | (bOnRight ? EButtonInput.Right : EButtonInput.Left);
                    break;
                case EOpponentAwakeType.Super:
                    // Super writes its own motion frame by frame and leaves ResultingAction as
                    // None.
                    ApplySuper(PossessedCharacter.GetCharacterType());
                    break;
            }

            switch(TrainingGameState.BlockType)
            {
                case EOpponentBlock.BlockFirst:
                    BlockFirstTimer = BlockFirstTimeToWait;
                    break;
                case EOpponentBlock.BlockAfterFirst:
                    BlockAfterHitTimer = BlockFirstTimeToWait;
                    break;
            }

            OnTrainingSettingsSet();

            // Fills the current frame and the InputButtonDelay - 1 frames before it; e.g. a delay
            // of 3 at frame 500 fills 500, 499 and 498, and a delay of 0 writes nothing.
            for(int I = 0; I < InputButtonDelay; I++)
            {
                AssignTrueButtonInputAtFrame(TrainingGameState.r_CurrentFrame - I, ButtonInput | ResultingAction);
            }         

        }

        public void ApplySuper(ECharacterType CharacterType)
        {
            int DirectionButton = PossessedCharacter.MovementComponent.r_IsFacingLeft ? 4 : 0;
            int ForwardButton = (int)EButtonInput.Right;
            int BackButton = (int)EButtonInput.Left;
            switch(CharacterType)
            {
                // Each case writes one input per frame from the current frame on, then sets
                // SuperTimer past the motion's end; Kiara writes None, back, down-back, down,
                // down-forward, forward and Light over frames 0 to 6. Unlisted character types
                // write nothing.
                case ECharacterType.Kiara:
                    AssignTrueButtonInputAtFrame(CurrentFrame, EButtonInput.None);
                    AssignTrueButtonInputAtFrame(CurrentFrame + 1, (EButtonInput)(BackButton + DirectionButton));
                    AssignTrueButtonInputAtFrame(CurrentFrame + 2, (EButtonInput)(BackButton + DirectionButton | (int)EButtonInput.Down));
                    AssignTrueButtonInputAtFrame(CurrentFrame + 3, EButtonInput.Down);
                    // Subtraction binds tighter than |, so this is Down combined with the shifted
                    // forward value.
                    AssignTrueButtonInputAtFrame(CurrentFrame + 4, (EButtonInput)((int)EButtonInput.Down | ForwardButton - DirectionButton));
                    AssignTrueButtonInputAtFrame(CurrentFrame + 5, (EButtonInput)(ForwardButton - DirectionButton));
                    AssignTrueButtonInputAtFrame(CurrentFrame + 6, EButtonInput.Light);
                    SuperTimer = 8;
                    break;
                case ECharacterType.Ina:
                    AssignTrueButtonInputAtFrame(CurrentFrame, EButtonInput.None);
                    
                    AssignTrueButtonInputAtFrame(CurrentFrame + 1, EButtonInput.Down);
                    AssignTrueButtonInputAtFrame(CurrentFrame + 2, (EButtonInput)((int)EButtonInput.Down | ForwardButton - DirectionButton));
                    AssignTrueButtonInputAtFrame(CurrentFrame + 3, (EButtonInput)(ForwardButton - DirectionButton));
                    
                    AssignTrueButtonInputAtFrame(CurrentFrame + 4, EButtonInput.None);
                    AssignTrueButtonInputAtFrame(CurrentFrame + 5, EButtonInput.Down);
                    AssignTrueButtonInputAtFrame(CurrentFrame + 6, (EButtonInput)((int)EButtonInput.Down | ForwardButton - DirectionButton));
                    AssignTrueButtonInputAtFrame(CurrentFrame + 7, (EButtonInput)(ForwardButton - DirectionButton));

                    AssignTrueButtonInputAtFrame(CurrentFrame + 8, EButtonInput.Light);
                    SuperTimer = 10;
                    break;
                case ECharacterType.Gura:
                    AssignTrueButtonInputAtFrame(CurrentFrame, EButtonInput.None);
                    AssignTrueButtonInputAtFrame(CurrentFrame + 1, EButtonInput.Down);
                    AssignTrueButtonInputAtFrame(CurrentFrame + 2, (EButtonInput)((int)EButtonInput.Down | ForwardButton - DirectionButton));
                    AssignTrueButtonInputAtFrame(CurrentFrame + 3, (EButtonInput)(ForwardButton - DirectionButton));
                    AssignTrueButtonInputAtFrame(CurrentFrame + 4, EButtonInput.Light | EButtonInput.Special);

                    SuperTimer = 6;
                    break;
            }
        }

        /// <summary>
        /// Fed each frame by the player controller while recording: writes the input into this
        /// controller's current frame and the buffer slot for frames since RecordingStartFrame,
        /// ending recording instead once that index reaches 600.
        /// </summary>
        public void UpdateRecordedInput(EButtonInput ButtonInput)
        {
            int RecordingIndex = GetRecordingIndex();
            if(RecordingIndex >= MaxRecordingLength)
            {
                EndRecording();
                return;
            }

            AssignTrueButtonInputAtFrame(CurrentFrame, ButtonInput);
            RecordingData.ControllerInputs[RecordingIndex] = ButtonInput;
        }

        /// <summary>
        /// Only starts from None; listeners of the state change run before the new buffer and
        /// RecordingStartFrame are set.
        /// </summary>
        public void BeginRecording()
        {
            if(RecordingState != ERecordingState.None)
            {
                return;
            }
            SetRecordingState(ERecordingState.Recording);

            RecordingData = new FRecordingData();
            RecordingData.RecordingLength = 0;
            RecordingData.ControllerInputs = new EButtonInput[MaxRecordingLength];

            RecordingStartFrame = EHGameInstance.Instance.GameState.r_CurrentFrame;
        }

        public void EndRecording()
        {
            if(RecordingState != ERecordingState.Recording)
            {
                return;
            }

            int RecordingIndex = GetRecordingIndex();
            // Frames since the start, capped at the buffer size; e.g. ending 250 frames in stores
            // 250, and the automatic stop at index 600 stores 600.
            RecordingData.RecordingLength = Mathf.Min(RecordingIndex, MaxRecordingLength);
            SetRecordingState(ERecordingState.None);
        }

        public void BeginPlayback()
        {
            // Needs a stored recording and an idle state; indexes restart at 0 from this frame.
            if(RecordingData.RecordingLength == 0)
            {
                return;
            }
            if(RecordingState != ERecordingState.None)
            {
                return;
            }

            SetRecordingState(ERecordingState.Playback);
            RecordingStartFrame = EHGameInstance.Instance.GameState.r_CurrentFrame;

        }

        public int GetRecordingIndex()
        {
            return CurrentFrame - RecordingStartFrame;
        }

        public int GetMaxRecordingTime()
        {
            return MaxRecordingLength;
        }

        public int GetPlaybackLength()
        {
            return RecordingData.RecordingLength;
        }

        public void EndPlayback()
        {
            if(RecordingState != ERecordingState.Playback)
            {
                return;
            }

            SetRecordingState(ERecordingState.None);
        }

        private void SetRecordingState(ERecordingState NewState)
        {
            // Repeated states are dropped, so listeners see only real transitions.
            if(RecordingState == NewState)
            {
                return;
            }

            RecordingState = NewState;
            OnRecordingStateUpdated?.Invoke(NewState);
        }
    }
}
