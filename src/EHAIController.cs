/*
 * Drives a fighting-game character without a player by running a small state machine once per
 * tick. It writes button presses straight into the inherited per-frame input history, often
 * scheduled a few frames ahead. Each state object holds the controller, measures distance to the
 * opponent and calls SetNewState to switch. SetNewState ends the old state before beginning the
 * new one. Handlers for hit-stun effects, match-state changes and incoming hits also force
 * transitions or overwrite the current frame's input. States are built once in Start, after the
 * opponent is looked up, and reused for the rest of the match.
 */
using UnityEngine;

public class EHAIController : EHBaseController
{
    /// <summary>
    /// None has no dictionary entry, so SetNewState rejects it with a warning.
    /// </summary>
    enum EAIState
    {
        None,
        Idle,
        Combat,
        LongRangeAttack,
        ShortRangeAttack,
        MoveToward,
        HitStunned
    }

    /// <summary>
    /// Base for every state: it captures the controller, its possessed character and that
    /// character's input component at construction, so the character must already be possessed when
    /// InitializeStates runs. DelayStateTimer is a countdown in ticks, with -1 meaning off.
    /// </summary>
    class AIState
    {
        protected EHAIController           Controller;
        protected EHPlayableCharacter      Character;
        protected EHCharacterInputComponent InputComponent;

        protected int DelayStateTimer = -1;

        public AIState(EHAIController AIController)
        {
            Controller     = AIController;
            Character      = Controller.PossessedCharacter;
            InputComponent = Character.CharacterInputComponent;
        }

        public virtual void OnStateBegin() { }
        public virtual void OnStateEnd()   { }
        
        public virtual void OnStateTick()
        {
            // The tick that takes the timer from 1 to 0 returns to Combat; from 0 the next
            // decrement goes to -1 and the countdown stops. A state that sets 60 in OnStateBegin
            // therefore leaves after 60 ticks.
            if (DelayStateTimer >= 0)
            {
                if (--DelayStateTimer == 0)
                {
                    Controller.SetNewState(EAIState.Combat);
                }
            }
        }

        /// <summary>
        /// Only horizontal separation counts; vertical position is ignored.
        /// </summary>
        protected float GetDistanceBetweenOpponent()
        {
            return Mathf.Abs(Controller.OpponentCharacter.GetLocation().X - Controller.PossessedCharacter.GetLocation().X);
        }
    }

    class IdleState : AIState
    {
        public EHGameState.EMatchState CurrentMatchState;
        
        public IdleState(EHAIController Controller) : base(Controller) { }

        public override void OnStateTick()
        {
            base.OnStateTick();
            
            // Polls the match state every tick, so after being sent to Idle the AI resumes Combat
            // as soon as the match is live again.
            if (EHGameInstance.Instance.GameState.r_MatchState == EHGameState.EMatchState.InMatch)
            {
                Controller.SetNewState(EAIState.Combat);
            }
        }
    }

    class CombatState : AIState
    {
        private int RandomDelayDecision;

        public CombatState(EHAIController Controller) : base(Controller) { }

        public override void OnStateBegin()
        {
            base.OnStateBegin();
            // The int overload of Range excludes the upper bound, so the wait is 5 to 14 ticks.
            RandomDelayDecision = Random.Range(5, 15);
        }

        public override void OnStateTick()
        {
            base.OnStateTick();

            // Post-decrement: a start of 5 is compared as 5, 4, 3, 2, 1, 0, so the decision comes
            // on the sixth tick.
            if (RandomDelayDecision-- <= 0)
            {
                float RangeSize = GetDistanceBetweenOpponent();
                if (RangeSize < 2.5f)
                {
                    Controller.SetNewState(EAIState.ShortRangeAttack);
                }
                else
                {
                    // Values 51 to 99 pass, so long range is picked 49% of the time and approach
                    // 51%.
                    EAIState RandomState = Random.Range(0, 100) > 50 ? EAIState.LongRangeAttack : EAIState.MoveToward;
                    Controller.SetNewState(RandomState);
                }
            }
        }
    }

    class MoveTowardState : AIState
    {
        public MoveTowardState(EHAIController Controller) : base(Controller) { }
        
        public override void OnStateBegin()
        {
            base.OnStateBegin();
            
            // When more than 6 units away, the approach opens with a dash scheduled from the
            // current frame.
            if (GetDistanceBetweenOpponent() > 6.0f)
            {
                Controller.PerformDashForward();
            }
        }

        public override void OnStateTick()
        {
            base.OnStateTick();

            // Stops just inside the 2.5 short-range threshold, so Combat will then choose
            // ShortRangeAttack.
            if (GetDistanceBetweenOpponent() < 2.25f)
            {
                Controller.SetNewState(EAIState.Combat);
                return;
            }

            EHBaseController.EButtonInput InputToApply = Controller.IsOpponentOnLeft()
                ? EHBaseController.EButtonInput.Left 
                : EHBaseController.EButtonInput.Right;

            // Each tick writes the direction into the slot three frames ahead. Ticking every frame
            // therefore keeps it held, and because it is recomputed each time it follows the
            // opponent if they cross over.
            Controller.PerformActionForFrames(InputToApply, 3);
        }
    }

    class HitStunnedState : AIState
    {
        public HitStunnedState(EHAIController Controller) : base(Controller) { }
        
        public override void OnStateBegin()
        {
            base.OnStateBegin();
            // Range(0,10) >= 4 passes 6 times in 10; the burst lands 10 to 29 frames later.
            if (Controller.PlayerState.IsBurstAvailable() && Random.Range(0,10) >= 4)
            {
                Controller.PerformBurst(Random.Range(10,30));
            }
        }

        public override void OnStateEnd()
        {
            base.OnStateEnd();
            
            // On leaving hit-stun, neutral, right or left are each chosen one time in three,
            // combined with Light and written one frame ahead.
            int RandChoice = UnityEngine.Random.Range(0, 3);
            EHBaseController.EButtonInput CurrentInput = EHBaseController.EButtonInput.None;
            if (RandChoice == 1)
            {
                CurrentInput = EHBaseController.EButtonInput.Right;
            }
            else if(RandChoice == 2)
            {
                CurrentInput = EHBaseController.EButtonInput.Left;
            }

            CurrentInput |= EHBaseController.EButtonInput.Light;
            Controller.PerformActionForFrames(CurrentInput, 1);
        }
    }

    class LongRangeAttack : AIState
    {
        public LongRangeAttack(EHAIController Controller) : base(Controller) { }

        public override void OnStateBegin()
        {
            base.OnStateBegin();
            // Handed to the base countdown, which returns to Combat after 60 ticks.
            DelayStateTimer = 60;
            // Only 8 or 9 pass (20%): jump five frames ahead and fire the special 15 to 39 frames
            // out. Otherwise the special comes after 5 to 14 frames.
            if (UnityEngine.Random.Range(0, 10) > 7)
            {
                Controller.PerformJump(5);
                Controller.PerformSpecialAttack(Random.Range(15,40));
            }
            else
            {
                Controller.PerformSpecialAttack(Random.Range(5,15));
            }
        }
    }

    class ShortRangeAttack : AIState
    {
        /// <summary>
        /// Lives in the reused state instance, so the countdown carries over between visits.
        /// Starting from 0, the first tick attacks at once, because 0 becomes -1.
        /// </summary>
        private int DelayBetweenAttack;
  
        public ShortRangeAttack(EHAIController Controller) : base(Controller) { }
        
        public override void OnStateBegin()
        {
            base.OnStateBegin();
            
            // Against an airborne opponent on entry: 20% of the time jump on the current frame,
            // otherwise press crouching Medium on the current frame.
            if (Controller.OpponentCharacter.MovementComponent.r_IsInAir)
            {
                if (UnityEngine.Random.Range(0, 10) > 7)
                {
                    Controller.PerformJump();
                }
                else
                {
                    Controller.PerformActionForFrames(EHBaseController.EButtonInput.Down | EHBaseController.EButtonInput.Medium);
                }
                
            }
        }

        public override void OnStateTick()
        {
            base.OnStateTick();

            // Leaves only beyond 3 units while Combat enters only under 2.5, so small drifts
            // around one threshold do not toggle states.
            if (GetDistanceBetweenOpponent() > 3.0f)
            {
                Controller.SetNewState(EAIState.Combat);
            }

            if (--DelayBetweenAttack <= 0)
            {
                DelayBetweenAttack = UnityEngine.Random.Range(10, 25);
                // 0, 1 or 2, mapped below to Light, Medium or Heavy.
                int RandAttack = Random.Range(0,3);

                if (Controller.OpponentCharacter.MovementComponent.r_IsInAir)
                {
                    // 7, 8 or 9 pass (30%): a jump toward the opponent next frame and Light two
                    // frames after that. On a failed roll nothing is queued until the next
                    // countdown.
                    if (UnityEngine.Random.Range(0, 10) > 6)
                    {
                        Controller.PerformJump(1, true);
                        Controller.PerformLightAttack(3);
                        return;
                    }
                }
                else
                {
                    EHBaseController.EButtonInput NewInput = EHBaseController.EButtonInput.None;
                    if (RandAttack == 0)
                    {
                        NewInput = EHBaseController.EButtonInput.Light;
                    }
                    else if(RandAttack == 1)
                    {
                        NewInput = EHBaseController.EButtonInput.Medium;
                    }
                    else if(RandAttack == 2)
                    {
                        NewInput = EHBaseController.EButtonInput.Heavy;
                    }

                    // 2 or 3 pass, half the time: Down is pressed one frame ahead and kept on the
                    // attack frame, making it a crouching attack.
                    if(UnityEngine.Random.Range(0,4) > 1)
                    {
                        Controller.PerformActionForFrames(EHBaseController.EButtonInput.Down, 1);
                        NewInput |= EHBaseController.EButtonInput.Down;
                    }
                    Controller.PerformActionForFrames(NewInput, 2);
                }
            }
        }
    }

    EHBaseController OpponentController;
    EHPlayableCharacter OpponentCharacter;

    EAIState CurrentStateType;
    AIState CurrentAIState;

    /// <summary>
    /// One instance per state, built once and reused, so fields inside the states persist across
    /// transitions.
    /// </summary>
    private System.Collections.Generic.Dictionary<EAIState, AIState> StateDictionary = new System.Collections.Generic.Dictionary<EAIState, AIState>();

    void Start()
    {
        EHGameState GameState = EHGameInstance.Instance.GameState;
        if (GameState == null)
        {
            Debug.LogWarning("GameState was null");
            return;
        }

        // The opponent is resolved once here; every distance and facing check reads
        // OpponentCharacter.
        OpponentController  = GameState.GetOpponentController(this);
        OpponentCharacter   = OpponentController.PossessedCharacter;

        InitializeStates();
    }

    private void InitializeStates()
    {
        StateDictionary.Add(EAIState.Idle,              new IdleState(this));
        StateDictionary.Add(EAIState.MoveToward,        new MoveTowardState(this));
        StateDictionary.Add(EAIState.Combat,            new CombatState(this));
        StateDictionary.Add(EAIState.HitStunned,        new HitStunnedState(this));
        StateDictionary.Add(EAIState.LongRangeAttack,   new LongRangeAttack(this));
        StateDictionary.Add(EAIState.ShortRangeAttack,  new ShortRangeAttack(this));

        PossessedCharacter.EffectManagerComponent.r_OnEffectAdded   += OnEffectAdded;
        PossessedCharacter.EffectManagerComponent.r_OnEffectRemoved += OnEffectRemoved;
        EHGameInstance.Instance.GameState.OnCurrentGameStateChanged += OnMatchStateChanged;
        PossessedCharacter.CharacterDamageComponent.OnCharacterHitEarly += OnCharacterWasHit;
        
        // Idle is entered last, so the first state begins only after every handler is attached.
        SetNewState(EAIState.Idle);
    }

    public override void Tick()
    {
        base.Tick();
        // The base call raises this frame's press and release events before the state queues
        // further inputs.
        CurrentAIState.OnStateTick();
    }

    /// <summary>
    /// No per-frame sampling: this controller's input comes only from writes scheduled by its
    /// states and handlers.
    /// </summary>
    public override void TickInput()
    {
    }

    private void SetNewState(EAIState StateType)
    {
        if (!StateDictionary.ContainsKey(StateType))
        {
            Debug.LogWarning("Could not find state of type: " + StateType.ToString());
            return;
        }

        AIState state = StateDictionary[StateType];
        // Re-selecting the current state does nothing, so OnStateBegin does not rerun and its
        // timers are not reset.
        if (CurrentAIState == state) { return;}
        
        // Null only before the first transition.
        if(CurrentAIState != null) CurrentAIState.OnStateEnd();
        CurrentAIState = state;
        
        CurrentStateType = StateType;
        CurrentAIState.OnStateBegin();
    }

    //States
    void OnEffectAdded(EEffectType EffectType)
    {
        if (EffectType == EEffectType.HitStun)
        {
            SetNewState(EAIState.HitStunned);
        }
    }

    void OnEffectRemoved(EEffectType EffectType)
    {
        // Leaves hit-stun only if still in it, so a switch to Idle made while stunned is not
        // overridden.
        if (EffectType == EEffectType.HitStun && IsCurrentStateType(EAIState.HitStunned))
        {
            SetNewState(EAIState.Combat);
        }
    }

    void OnMatchStateChanged(EHGameState.EMatchState NewMatchState, EHGameState.EMatchState OldMatchState)
    {
        if (NewMatchState != EHGameState.EMatchState.InMatch)
        {
            SetNewState(EAIState.Idle);
        }
    }

    void OnCharacterWasHit(FHitData HitData)
    {
        // 11 to 99 pass, so 89% of hits get a reaction.
        if (UnityEngine.Random.Range(0, 100) > 10)
        {
            bool IsOnLeft = IsOpponentOnLeft();
            // Keeps the current non-horizontal buttons and replaces the direction with the one
            // away from the opponent; a Low hit adds Down. Example: Left|Light with the opponent
            // on the left becomes Light|Right.
            EButtonInput Input = CurrentInput & ~(EButtonInput.Left | EButtonInput.Right);
            Input |= IsOnLeft ? EButtonInput.Right : EButtonInput.Left;
            if (HitData.AttackHeight == EAttackHeight.Low)
            {
                Input |= EButtonInput.Down;
            }

            if (CurrentInput == Input) {return;}
            
            // Written to the current slot with no delay, so it changes this frame's input.
            AssignButtonInputAtFrame(CurrentFrame, Input);
        }
    }

    private bool IsCurrentStateType(EAIState StateType)
    {
        if (!StateDictionary.ContainsKey(StateType)) return false;
        return CurrentAIState == StateDictionary[StateType];
    }
    
    //AI Action
    private void PerformLightAttack(int Delay = 0) 
    {
        PerformActionForFrames(EButtonInput.Light, Delay);
    }
    
    private void PerformMediumAttack(int Delay = 0) 
    {
        PerformActionForFrames(EButtonInput.Medium, Delay);
    }
    
    private void PerformHeavyAttack(int Delay = 0) 
    {
        PerformActionForFrames(EButtonInput.Heavy, Delay);
    }

    private void PerformSpecialAttack(int Delay = 0)
    {
        PerformActionForFrames(EButtonInput.Special, Delay);
    }
    
    private void PerformBlock(bool EndBlock = false)
    {
        // Holds away from the opponent in the single slot two frames ahead.
        EButtonInput InputType = IsOpponentOnLeft() ? EButtonInput.Right : EButtonInput.Left;
        PerformActionForFrames(InputType, 2);
    }

    private void PerformDashForward(int Delay = 0)
    {
        // Equal X picks Left. Neutral, toward, neutral, toward on four consecutive frames forms a
        // double tap.
        EHBaseController.EButtonInput TowardOpponentInput = OpponentCharacter.GetLocation().X - PossessedCharacter.GetLocation().X > 0.0f ? EButtonInput.Right : EButtonInput.Left;
        PerformActionForFrames(EButtonInput.None, Delay);
        PerformActionForFrames(TowardOpponentInput, Delay+1);
        PerformActionForFrames(EButtonInput.None, Delay+2);
        PerformActionForFrames(TowardOpponentInput, Delay+3);
    }
    
    private void PerformDashBack(int Delay = 0)
    {
        // Two away presses two frames apart; the frame between them keeps whatever is already
        // stored.
        EButtonInput AwayFromOpponentInput = OpponentCharacter.GetLocation().X - PossessedCharacter.GetLocation().X > 0.0f ? EButtonInput.Left : EButtonInput.Right;
        PerformActionForFrames(AwayFromOpponentInput, Delay);
        PerformActionForFrames(AwayFromOpponentInput, Delay+2);
    }

    private void ResetControllerInput()
    {
        AssignButtonInputAtFrame(CurrentFrame, EButtonInput.None);
    }

    private void PerformJump(int Delay = 0, bool TowardOpponent = false)
    {
        // Up alone, or Up plus the direction toward the opponent when requested.
        EHBaseController.EButtonInput Input = EButtonInput.Up;
        if (TowardOpponent)
        {
            bool IsOnLeft = IsOpponentOnLeft();
            Input |= IsOnLeft ? EButtonInput.Left : EButtonInput.Right;
        }
        PerformActionForFrames(Input, Delay);
    }

    private void PerformBurst(int Delay = 0)
    {
        // Presses all four face buttons together in one slot.
        PerformActionForFrames(EButtonInput.FaceButtons, Delay);
    }

    private void PerformActionForFrames(EButtonInput ActionToPerform, int DelayFrames = 0)
    {
         // Writes a single slot, CurrentFrame + DelayFrames, replacing what was there. Later
         // writes to the same frame win, and InputButtonDelay is not added.
         AssignButtonInputAtFrame(CurrentFrame + DelayFrames, ActionToPerform);
    }

    private bool IsOpponentOnLeft()
    {
        // A negative X difference means the opponent stands to the left; equal positions count as
        // right.
        return OpponentCharacter.GetLocation().X - PossessedCharacter.GetLocation().X < 0.0f;
    }
}
