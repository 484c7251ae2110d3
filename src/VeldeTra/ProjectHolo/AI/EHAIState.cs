/*
 * Defines the data an AI state machine reads: named properties, conditions over them, weighted
 * transitions, and the state assets themselves. Each EHAIState asset holds transitions, and each
 * transition holds conditions plus a weighted list of target states. After InitializeState,
 * EvaluateStateLeave walks the transitions in order and asks the owning EHAIStateMachine for each
 * condition's property. It returns the first transition whose conditions all pass, and the machine
 * then calls GetAIState on it to pick a weighted target. Names are hashed with
 * Animator.StringToHash, so conditions, properties and states meet by integer id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldeTra.ProjectHolo.AI
{
    /// <summary>
    /// One test against a property. InitializeCondition must run before PropertyId is used; until
    /// then the id is 0.
    /// </summary>
    [System.Serializable]
    public class EHCondition
    {
        /// <summary>
        /// Name of the variable that we will check
        /// </summary>
        public string PropertyName;

        /// <summary>
        /// Id of our condition.
        /// </summary>
        public int PropertyId { get; private set; }

        /// <summary>
        /// How our condition will be evaluated. Must be !Trigger, as triggers are instant and don't evaluate conditions.
        /// </summary>
        public EConditionType ConditionType;

        /// <summary>
        /// The value to compare with our property. Converted to bool if necessary.
        /// </summary>
        public float Value;

        /// <summary>
        /// Initializes our condition
        /// </summary>
        public void InitializeCondition()
        {
            // Same hash the state machine uses for its property keys, so this id matches the
            // property created from the same name.
            PropertyId = Animator.StringToHash(PropertyName);
        }
    }
    
    /// <summary>
    /// InitializeTransition must run once before GetAIState; TotalWeight stays 0 until then.
    /// </summary>
    [System.Serializable]
    public class EHTransition
    {
        /// <summary>
        /// Struct containing a state and the weight of that state if we are evaluating this transition.
        /// </summary>
        [System.Serializable]
        private struct FStateWeight
        {
            public float Weight;
            public EHAIState State;
        }
        
        [SerializeField]
        private List<FStateWeight> StateWeights;

        /// <summary>
        /// If we should evaluate this transition when the current state is specifically after a certain amount of time.
        /// </summary>
        public bool HasExitTime;

        /// <summary>
        /// List of conditions for us to evaluate this state transition
        /// </summary>
        public List<EHCondition> Conditions;
        
        // Our total weight that we will sum together when initializing
        private float TotalWeight;

        /// <summary>
        /// Initialize our transitions, Add up our conditions,
        /// </summary>
        public void InitializeTransition()
        {
            // Conditions cache their ids here so EvaluateTransitionConditions can look properties
            // up by integer.
            foreach (var Condition in Conditions)
            {
                Condition.InitializeCondition();
            }

            // Reset before summing so repeating initialization does not double the total.
            TotalWeight = 0f;
            foreach (var Pair in StateWeights)
            {
                TotalWeight += Pair.Weight;
            }
        }

        /// <summary>
        /// Picks a target by weight by matching a random point in [0, TotalWeight] against running
        /// totals. With weights 1 and 3 (total 4) and a roll of 2.5, the first total of 1 falls
        /// short and the second, 4, reaches it, so the second state wins. Each state's chance is
        /// its weight over the total.
        /// </summary>
        public EHAIState GetAIState()
        {
            var RandomWeight = Random.Range(0f, TotalWeight);
            var TotalPreviousWeight = 0f;
            
            foreach (var Pair in StateWeights)
            {
                TotalPreviousWeight += Pair.Weight;
                if (TotalPreviousWeight >= RandomWeight)
                {
                    return Pair.State;
                }
            }

            // Reached only when no running total meets the roll, for example through float
            // rounding; it falls back to the first entry.
            return StateWeights[0].State;
        }
    }

    /// <summary>
    /// A class that contains our set of properties that dictate what state we are in.
    /// </summary>
    public class EHAIProperty
    {
        /// <summary>
        /// Name before hashing, printed by the subclasses' ToString.
        /// </summary>
        protected string DebugName;
        /// <summary>
        /// Id of our property, converted from our property name.
        /// </summary>
        public int PropertyId { get; set; }

        /// <summary>
        /// Hashing the name here gives the id that the state machine uses as its dictionary key.
        /// </summary>
        public EHAIProperty(string PropertyName)
        {
            DebugName = PropertyName;
            PropertyId = Animator.StringToHash(PropertyName);
        }

        /// <summary>
        /// The base does nothing here and CompareValue returns false; the subclasses override both
        /// to store and compare their own kind of value, always receiving numbers as float.
        /// </summary>
        public virtual void SetValue(float Value)
        {
        }
        
        public virtual void ResetValue(){}

        public virtual bool CompareValue(EConditionType ConditionType, float Value)
        {
            return false;
        }
        
        /// <summary>
        /// Factory used by the state machine. Trigger is built as the bool class, and an unhandled
        /// type returns null.
        /// </summary>
        public static EHAIProperty GeneratePropertyFromType(EPropertyType PropertyType, string PropertyName)
        {
            switch (PropertyType)
            {
                case EPropertyType.Bool:
                case EPropertyType.Trigger:
                    return new EHBoolProperty(PropertyName);
                case EPropertyType.Float:
                    return new EHFloatProperty(PropertyName);
                case EPropertyType.Int:
                    return new EHIntProperty(PropertyName);
            }

            return null;
        }
    }

    public class EHBoolProperty : EHAIProperty
    {
        private bool Value;

        public EHBoolProperty(string ParameterName) : base(ParameterName)
        {
        }
        
        public override void SetValue(float Value)
        {
            // Any nonzero input counts as true, so 1, -1 and 0.5 all set it.
            this.Value = Value != 0;
        }

        public override bool CompareValue(EConditionType ConditionType, float Value)
        {
            // NotEqual tests inequality, and every other condition, Greater and Lesser included,
            // tests equality after turning Value into a bool. A stored true tested with Equal
            // against 0 gives false.
            return ConditionType == EConditionType.NotEqual ? this.Value != (Value != 0) : this.Value == (Value != 0);
        }

        public override string ToString()
        {
            return $"{DebugName}: {Value}";
        }
    }
        
    public class EHIntProperty : EHAIProperty
    {
        private int Value;

        public EHIntProperty(string PropertyName) : base(PropertyName)
        {

        }

        public override void SetValue(float Value)
        {
            // Mathf.RoundToInt rounds halves to the even integer, so 2.5 stores 2 and 3.5 stores
            // 4.
            this.Value = Mathf.RoundToInt(Value);
        }

        public override bool CompareValue(EConditionType ConditionType, float Value)
        {
            // The comparison value is rounded the same way, so Greater with 1.6 against a stored 2
            // compares 2 > 2 and fails.
            switch (ConditionType)
            {
                case EConditionType.Equal:
                    return this.Value == Mathf.RoundToInt(Value);
                case EConditionType.NotEqual:
                    return this.Value != Mathf.RoundToInt(Value);
                case EConditionType.Greater:
                    return this.Value > Mathf.RoundToInt(Value);
                case EConditionType.Lesser:
                    return this.Value < Mathf.RoundToInt(Value);
                default:
                    return false;
            }
        }

        public override string ToString()
        {
            return $"{DebugName}: {Value}";
        }
    }

    public class EHFloatProperty : EHAIProperty
    {
        private float Value;

        public EHFloatProperty(string PropertyName) : base(PropertyName)
        {

        }

        public override void SetValue(float Value)
        {
            this.Value = Value;
        }

        public override bool CompareValue(EConditionType ConditionType, float Value)
        {
            // Only Greater and Lesser are handled; Equal and NotEqual fall to default and return
            // false.
            switch (ConditionType)
            {
                case EConditionType.Greater:
                    return this.Value > Value;
                case EConditionType.Lesser:
                    return this.Value < Value;
                default:
                    return false;
            }
        }
        
        public override string ToString()
        {
            // Two decimals in the debug text.
            return $"{DebugName}: {Value:0.00}";
        }
    }
        
    /// <summary>
    /// Adds nothing to EHBoolProperty; GeneratePropertyFromType returns the bool class for
    /// triggers.
    /// </summary>
    public class EHTriggerProperty : EHBoolProperty
    {
        public EHTriggerProperty(string PropertyName) : base(PropertyName)
        {

        }
    }

    /// <summary>
    /// ScriptableObject asset; the state machine instantiates a copy and drives it through
    /// InitializeState, OnStateEnter, TickState and OnStateExit.
    /// </summary>
    public class EHAIState : ScriptableObject
    {
        /// <summary>
        /// Sums what TickState adds since the last OnStateEnter.
        /// </summary>
        public int TotalFramesPassed{ get; protected set; }

        public bool IsStateComplete { get; protected set; }
        
        /// <summary>
        /// ID of our state, converted from the name of our scriptable object.
        /// </summary>
        public int StateId { get; private set; }
        
        protected EHAIStateMachine StateMachine;

        /// <summary>
        /// Exit-time limit drawn on each enter; SetMaxTime can override it.
        /// </summary>
        private int MaxFrames;
        
        /// <summary>
        /// Random.Range with ints excludes its maximum, so bounds of 10 and 20 give 10 to 19, and
        /// equal bounds give exactly that value.
        /// </summary>
        [SerializeField]
        private int MinFramesToWait = 10;
        [SerializeField]
        private int MaxFramesToWait = 10;
        
        [SerializeField]
        private List<EHTransition> Transitions;

        /// <summary>
        /// Unity calls this in the editor when the asset is loaded or changed, keeping StateId in
        /// step with the asset's name.
        /// </summary>
        protected void OnValidate()
        {
            StateId = Animator.StringToHash(name);
        }

        /// <summary>
        /// Recomputes StateId from this object's name and initializes every transition, which
        /// hashes the condition names and sums the weights.
        /// </summary>
        public virtual void InitializeState(EHAIStateMachine StateMachine)
        {
            StateId = Animator.StringToHash(name);
            this.StateMachine = StateMachine;
            
            foreach (var State in Transitions)
            {
                State.InitializeTransition();
            }
        }

        /// <summary>
        /// Subclasses call this first and then queue their inputs; it restarts the frame count and
        /// draws a new limit.
        /// </summary>
        public virtual void OnStateEnter()
        {
            TotalFramesPassed = 0;
            MaxFrames = Random.Range(MinFramesToWait, MaxFramesToWait);
        }

        public virtual void OnStateExit()
        {

        }

        /// <summary>
        /// Strictly greater: with MaxFrames 10 and ticks that add 10, it is false at 10 and true at
        /// 20.
        /// </summary>
        public bool HasStateTimeEnded()
        {
            return TotalFramesPassed > MaxFrames;
        }
        
        // Handle AI State VIRTUAL logic here.
        public virtual void TickState(int FramesPassed)
        {
            TotalFramesPassed += FramesPassed;
        }

        public void SetMaxTime(int MaxTime)
        {
            MaxFrames = MaxTime;
        }
        
        /// <summary>
        /// Transitions are tried in list order and the first to pass wins; exit-time ones are
        /// skipped until HasStateTimeEnded. Returns null when none pass.
        /// </summary>
        public EHTransition EvaluateStateLeave()
        {
            foreach (var Transition in Transitions)
            {
                if (Transition.HasExitTime && !HasStateTimeEnded())
                {
                    continue;
                }

                if (EvaluateTransitionConditions(Transition))
                {
                    return Transition;
                }
            }

            return null;
        }

        /// <summary>
        /// All conditions must pass, so a transition with no conditions passes as soon as it is
        /// reached.
        /// </summary>
        private bool EvaluateTransitionConditions(EHTransition Transition)
        {
            foreach (var Condition in Transition.Conditions)
            {
                // Looks the property up on the owning machine by the condition's cached id.
                if (!StateMachine.GetProperty(Condition.PropertyId).CompareValue(Condition.ConditionType, Condition.Value))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
