/*
 * Drives one AI-controlled character. Start caches the controller, both characters and the game
 * state, subscribes to their events and builds the machine: one property for each PropertyList
 * entry and a private copy of each state asset. TickStateMachine is called repeatedly, but only
 * every tenth call refreshes the opponent-related properties and evaluates transitions, checking
 * the optional AnyState before the current state. State subclasses and the hit handler act by
 * scheduling button inputs on the controller at a future game frame through PerformAction and its
 * helpers.
 */
using System;
using System.Collections.Generic;
using VeldeTra.ProjectHolo.Core;
using VeldeTra.ProjectHolo.UI;
using UnityEngine;

namespace VeldeTra.ProjectHolo.AI
{
    public class EHAIStateMachine : MonoBehaviour
    {
        /// <summary>
        /// Inspector entry naming a property and its kind; InitializeStateMachine turns each one
        /// into an EHAIProperty.
        /// </summary>
        [Serializable]
        private struct FProperty
        {
            public EPropertyType PropertyType;
            public string PropertyName;
        }
        
        /// <summary>
        /// Must also be listed in AIStates, since SetNewState only finds states built from that
        /// list.
        /// </summary>
        [SerializeField]
        private EHAIState DefaultState;
        [SerializeField]
        private List<FProperty> PropertyList;
        /// <summary>
        /// Optional; its transitions are checked before the current state's on every evaluation,
        /// and initialization replaces it with its own copy.
        /// </summary>
        [SerializeField]
        private EHAIState AnyState;
        [SerializeField]
        private List<EHAIState> AIStates;
        [SerializeField]
        private bool DebugAIStateMachine;
        
        /// <summary>
        /// Runtime copy that is currently active; null until the first SetNewState succeeds.
        /// </summary>
        private EHAIState CurrentState;
        private Dictionary<int, EHAIState> StateInstanceMap;
        /// <summary>
        /// Keyed by hashed property name; duplicate names in PropertyList make Dictionary.Add
        /// throw.
        /// </summary>
        private Dictionary<int, EHAIProperty>  Properties;

        /// <summary>
        /// Number of TickStateMachine calls per evaluation.
        /// </summary>
        private const int TickRate = 10;
        private int TicksSinceLastUpdate;

        private EHAIController2_0 CachedController;
        private EHPlayableCharacter CachedCharacter;
        private EHPlayableCharacter OpponentCharacter;
        private EHGameState CachedGameState;
        
        /// <summary>
        /// UpdateProperties writes four of these; each name needs a PropertyList entry, or the
        /// setter logs a warning and skips it.
        /// </summary>
        private readonly int AI_OpXOffset = Animator.StringToHash("OpXOffset");
        private readonly int AI_OpYOffset = Animator.StringToHash("OpYOffset");
        private readonly int AI_OpIsInAir = Animator.StringToHash("OpIsInAir");
        private readonly int AI_IsInHitstun = Animator.StringToHash("IsHitstun");
        private readonly int AI_IsBlocking = Animator.StringToHash("IsBlocking");
        private readonly int AI_IsInAir = Animator.StringToHash("IsInAir");
        private readonly int AI_IsTouchingWall = Animator.StringToHash("IsTouchingWall");
        
        /// <summary>
        /// The controller must sit on the same GameObject and already possess a character, and the
        /// game state must return an opponent controller for it.
        /// </summary>
        protected virtual void Start()
        {
            CachedController = GetComponent<EHAIController2_0>();
            CachedCharacter = CachedController.PossessedCharacter;
            CachedGameState = EHGameInstance.Instance.GameState;
            OpponentCharacter = CachedGameState.GetOpponentController(CachedController).PossessedCharacter;

            // Each subscription is undone in OnDestroy.
            CachedCharacter.EffectManagerComponent.r_OnEffectAdded += OnEffectAdded;
            CachedCharacter.EffectManagerComponent.r_OnEffectRemoved += OnEffectRemoved;
            CachedGameState.OnCurrentGameStateChanged += OnMatchStateChanged;
            CachedCharacter.CharacterDamageComponent.OnCharacterHitEarly += OnCharacterWasHit;
            
            InitializeStateMachine();
        }

        protected virtual void OnDestroy()
        {
            // Skips cleanup when no character was cached, as when Start never ran, or when Unity
            // reports the character destroyed.
            if (!CachedCharacter)
            {
                return;
            }
            CachedCharacter.EffectManagerComponent.r_OnEffectAdded -= OnEffectAdded;
            CachedCharacter.EffectManagerComponent.r_OnEffectRemoved -= OnEffectRemoved;
            CachedGameState.OnCurrentGameStateChanged -= OnMatchStateChanged;
            CachedCharacter.CharacterDamageComponent.OnCharacterHitEarly -= OnCharacterWasHit;
        }

        public void TickStateMachine()
        {
            // The pre-increment counts this call, so evaluation happens on calls 10, 20, 30 and so
            // on.
            if (++TicksSinceLastUpdate < TickRate)
            {
                return;
            }

            // Properties are refreshed before evaluation so conditions see this tick's positions.
            UpdateProperties();
            EvaluateState();
            // Reset only after EvaluateState, which passes the count of 10 to TickState.
            TicksSinceLastUpdate = 0;
        }
        
        protected virtual void UpdateProperties()
        {
            // Offsets run from this character to the opponent, so a positive X means the opponent
            // has the larger X.
            FVector2 XYDif = OpponentCharacter.GetLocation() - CachedCharacter.GetLocation();
            SetFloatValue(AI_OpXOffset, XYDif.X);
            SetFloatValue(AI_OpYOffset, XYDif.Y);
            SetBoolValue(AI_OpIsInAir, OpponentCharacter.MovementComponent.r_IsInAir);
            SetBoolValue(AI_IsInAir, CachedCharacter.MovementComponent.r_IsInAir);
        }

        /// <summary>
        /// Advances the current state's frame count first, so exit-time checks include this
        /// interval.
        /// </summary>
        public virtual void EvaluateState()
        { 
            CurrentState.TickState(TicksSinceLastUpdate); 
            EHTransition transition = null;
            //Always Check our any state
            if (AnyState)
            {
                transition = AnyState.EvaluateStateLeave();
            }

            //If there is no any state transition, we will check our current state
            if (transition == null)
            {
                transition = CurrentState.EvaluateStateLeave();
            }
            
            if(transition == null) return;
            
            //If we transitioned state, we should reset any trigger vars to false
            ResetTriggersInTransition(transition);
            // GetAIState picks the weighted target, and SetNewState ignores it if that state is
            // already current.
            SetNewState(transition.GetAIState().StateId);
        }

        /// <summary>
        /// Calls ResetValue on every property tested by the transition that was taken.
        /// </summary>
        private void ResetTriggersInTransition(EHTransition Transition)
        {
            foreach (EHCondition Condition in Transition.Conditions)
            {
                GetProperty(Condition.PropertyId).ResetValue();
            }
        }

        public void ResetToDefaultState()
        {
            SetNewState(DefaultState.StateId);
        }

        /// <summary>
        /// Rebuilds both dictionaries, so calling it again discards earlier property values and
        /// state copies.
        /// </summary>
        public void InitializeStateMachine()
        {
            StateInstanceMap = new Dictionary<int, EHAIState>();
            Properties = new Dictionary<int, EHAIProperty>();
            
            foreach (FProperty Property in PropertyList)
            {
                EHAIProperty PropertyToAdd = EHAIProperty.GeneratePropertyFromType(Property.PropertyType, Property.PropertyName);
                Properties.Add(PropertyToAdd.PropertyId, PropertyToAdd);
            }

            foreach (EHAIState State in AIStates)
            {
                // Instantiate copies the asset so frame counters and the machine reference live on
                // this machine's copy, not on the shared asset.
                EHAIState StateInstance = Instantiate(State);
                StateInstance.InitializeState(this);
                StateInstanceMap.Add(State.StateId, StateInstance);
            }

            if (AnyState)
            {
                AnyState = Instantiate(AnyState);
                AnyState.InitializeState(this);
            }
            
            // Entering the default state also runs its OnStateEnter, which may queue inputs.
            SetNewState(DefaultState.StateId);
        }

        public void SetNewState(int StateId)
        {
            // Re-entering the active state does nothing, so its timer and entry inputs are not
            // restarted.
            if (CurrentState && CurrentState.StateId == StateId)
            {
                return;
            }

            // An unknown id leaves the current state unchanged after the warning.
            if (!StateInstanceMap.ContainsKey(StateId))
            {
                Debug.LogWarning($"State Id {StateId} was not found in our state machine");
                return;
            }

            // The old state exits before the new one enters.
            if (CurrentState)
            {
                CurrentState.OnStateExit();
            }
            CurrentState = StateInstanceMap[StateId];
            CurrentState.OnStateEnter();
        }

        public EHAIProperty GetProperty(int PropertyId)
        {
            if (!Properties.ContainsKey(PropertyId))
            {
                Debug.LogWarning($"Property {PropertyId} Not Found");
            }

            return Properties[PropertyId];
        }

        public EHAIProperty GetProperty(string PropertyName)
        {
            return GetProperty(Animator.StringToHash(PropertyName));
        }
        
        public void SetBoolValue(int PropertyId, bool Value)
        {
            if (!Properties.ContainsKey(PropertyId))
            {
                Debug.LogWarning($"{PropertyId} not found!");
                return;
            }
            // Bools travel as 1 or 0 through the float SetValue.
            Properties[PropertyId].SetValue(Value?1:0);
        }

        public void SetBoolValue(string PropertyName, bool Value)
        {
            SetBoolValue(Animator.StringToHash(PropertyName), Value);
        }

        public bool GetBoolValue(int PropertyId)
        {
            return false;
        }

        public void SetFloatValue(int PropertyId, float Value)
        {
            if (!Properties.ContainsKey(PropertyId))
            {
                Debug.LogWarning($"{PropertyId} not found!");
                return;
            }            
            Properties[PropertyId].SetValue(Value);
        }

        public void SetFloatValue(string PropertyName, float Value)
        {
            SetFloatValue(Animator.StringToHash(PropertyName), Value);
        }

        public void SetIntValue(int PropertyId, int Value)
        {
            if (!Properties.ContainsKey(PropertyId))
            {
                Debug.LogWarning($"{PropertyId} not found!");
                return;
            }            
            // The int widens to float here; EHIntProperty rounds it back.
            Properties[PropertyId].SetValue(Value);
        }

        public void SetIntValue(string PropertyName, int Value)
        {
            SetIntValue(Animator.StringToHash(PropertyName), Value);
        }

        /// <summary>
        /// Triggers are stored as bools, so setting one is the same as setting true.
        /// </summary>
        public void SetTrigger(int PropertyId)
        {
            SetBoolValue(PropertyId, true);
        }

        public void SetTrigger(string PropertyName)
        {
            SetTrigger(Animator.StringToHash(PropertyName));
        }

        public void ResetTrigger(int PropertyId)
        {
            SetBoolValue(PropertyId, false);
        }

        public void ResetTrigger(string PropertyName)
        {
            ResetTrigger(Animator.StringToHash(PropertyName));
        }

        #region Core Events

        public void OnEffectAdded(EEffectType EffectType)
        {
            
        }

        public void OnEffectRemoved(EEffectType EffectType)
        {
            
        }

        public void OnMatchStateChanged(EHGameState.EMatchState MatchState, EHGameState.EMatchState OldMatchState)
        {
            
        }

        public void OnCharacterWasHit(FHitData HitData)
        {
            // Range with ints gives 0 to 99 and only 11 to 99 pass, so 89 of the 100 values react.
            int Random = UnityEngine.Random.Range(0, 100);
            //Counter attack
            if (Random > 10)
            {
                bool OpponentOnLeft = IsOpponentOnLeft();
                // Starts from the buttons already held so they stay pressed.
                EHBaseController.EButtonInput ButtonInput = CachedController.CurrentInput;

                // Adds the direction pointing away from the opponent's side, plus Down for a low
                // attack.
                ButtonInput |= OpponentOnLeft ? EHBaseController.EButtonInput.Right : EHBaseController.EButtonInput.Left;
                if (HitData.AttackHeight == EAttackHeight.Low)
                {
                    ButtonInput |= EHBaseController.EButtonInput.Down;
                }

                // If those buttons are already held, nothing new is scheduled.
                if (CachedController.CurrentInput == ButtonInput)
                {
                    return;
                }
                
                PerformAction(ButtonInput);
            }
        }

        #endregion

        #region Network Inputs
        
        //For performing button inputs
        public void PerformAction(EHBaseController.EButtonInput ActionToPerform, int DelayFrames = 0)
        {
            // Schedules on the controller at the current game frame plus the delay, where 0 means
            // this frame.
            CachedController.AssignTrueButtonInputAtFrame(CachedGameState.r_CurrentFrame + DelayFrames, ActionToPerform);
        }   
        
        /// <summary>
        /// Always presses Up. A positive Direction adds the button away from the opponent's side, a
        /// negative one adds the button toward it, and 0 jumps straight.
        /// </summary>
        public void PerformJump(int Direction = 0, int Delay = 0)
        {
            EHBaseController.EButtonInput Buttons = EHBaseController.EButtonInput.Up;
            bool OpponentOnLeft = IsOpponentOnLeft();

            //Adjust jumping direction
            if (Direction > 0)
            {
                Buttons |= OpponentOnLeft ? EHBaseController.EButtonInput.Right : EHBaseController.EButtonInput.Left;
            }
            else if (Direction < 0)
            {
                Buttons |= OpponentOnLeft ? EHBaseController.EButtonInput.Left : EHBaseController.EButtonInput.Right;
            }
            
            PerformAction(Buttons, Delay);
        }
        
        public void PerformDash(bool TowardOpponent, int Delay = 0)
        {
            // Opponent X minus own X: an opponent at 5 and self at 2 gives 3, so Right goes toward
            // and Left goes away. At equal X both cases press Left.
            float Direction = OpponentCharacter.GetLocation().X - CachedCharacter.GetLocation().X;
            if (!TowardOpponent)
            {
                Direction *= -1f;
            }
            
            EHBaseController.EButtonInput Buttons = Direction > 0 ? EHBaseController.EButtonInput.Right : EHBaseController.EButtonInput.Left;
            
            //Clear all inputs and queue neeutral + d + n + d
            PerformAction(EHBaseController.EButtonInput.None, Delay);
            // Each press takes its own frame, so the sequence spans Delay to Delay + 3.
            PerformAction(Buttons, Delay + 1);
            PerformAction(EHBaseController.EButtonInput.None, Delay + 2);
            PerformAction(Buttons, Delay + 3);
        }

        public void PerformBurst(int Delay = 0)
        {
            PerformAction(EHBaseController.EButtonInput.FaceButtons, Delay);
        }

        public void PerformLightAttack(int Delay = 0)
        {
            PerformAction(EHBaseController.EButtonInput.Light, Delay);
        }

        public void PerformMediumAttack(int Delay = 0)
        {
            PerformAction(EHBaseController.EButtonInput.Medium, Delay);
        }
        
        public void PerformHeavyAttack(int Delay = 0)
        {
            PerformAction(EHBaseController.EButtonInput.Heavy, Delay);
        }
        
        public void PerformSpecialAttack(int Delay = 0)
        {
            PerformAction(EHBaseController.EButtonInput.Special, Delay);
        }

        public void PerformGrabAttack(int Delay = 0)
        {
            // A grab is Light and Special pressed on the same frame.
            EHBaseController.EButtonInput Buttons = EHBaseController.EButtonInput.Light|EHBaseController.EButtonInput.Special;
            PerformAction(Buttons, Delay);
        }

        public void PerformQCFAttack(int AttackType, int Delay = 0)
        {
            
        }
        
        public void PerformQCBAttack(int AttackType, int Delay = 0)
        {
            
        }

        protected bool IsOpponentOnLeft()
        {
            // Strictly less than zero, so at equal X the opponent counts as on the right.
            return OpponentCharacter.GetLocation().X - CachedCharacter.GetLocation().X < 0f;
        }
        
        #endregion

        /// <summary>
        /// Debug text listing every property in dictionary enumeration order, then the current
        /// state's name.
        /// </summary>
        public override string ToString()
        {
            string Debug = "Properties:\n";
            foreach (var Property in Properties)
            {
                Debug += Property.Value.ToString() + "\n";
            }

            Debug += "\n";
            Debug += $"State: {CurrentState.name}\n";
            
            return Debug;
        }
    }
}
