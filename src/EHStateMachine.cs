/*
 * Runs a character's animation through a hand-driven state machine instead of the Animator's own.
 * Awake parses a JSON description into a property table and state records, clones each EHState
 * asset in AllValidStates into a runtime instance keyed by its name hash, and enters the default
 * state. Each Tick with elapsed actor time checks AnyState transitions first, then the current
 * state's, poses the disabled Animator on the current clip at a normalized time and advances the
 * state's frame counter. SaveStateHolder and LoadStateHolder copy the state, frame counters,
 * properties and delegates out to a holder and back.
 */
using Unity.Netcode;
using UnityEngine.Events;
using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// JSON record for one test: a property name, a comparison and a threshold that int conditions
/// round.
/// </summary>
[System.Serializable]
public class Condition
{
    public string PropertyName;
    public EConditionType ConditionType;
    public float Value;
}



/// <summary>
/// JSON record for an outgoing edge; an ExitClipIndex of -1 allows leaving from any clip step.
/// </summary>
[System.Serializable]
public class Transition
{
    public string StateName;
    public bool HasExitTime;
    public int ExitClipIndex = -1;
    public Condition[] Conditions = System.Array.Empty<Condition>();
}



[System.Serializable]
public class State
{
    public string StateName;
    public Transition[] Transitions;
}




/// <summary>
/// Root JSON shape; Transitions lists pass-through nodes that become EHStateTransition instances
/// rather than asset-backed states.
/// </summary>
[System.Serializable]
public class StateMachine
{
    public AnimProperty[] AnimProperties;
    public string DefaultState;
    public State AnyState;
    public State[] States;
    public State[] Transitions;
}



public class EHStateMachine : EHActorComponent, ITickable, ISerializable
{
    public EDrawOrder DrawOrder { get; private set; } = EDrawOrder.Default;

    /// <summary>
    /// Backs the r_ properties below; LoadStateHolder swaps the whole object, so they always read
    /// the holder currently assigned.
    /// </summary>
    private EHStateMachineStateHolder stateMachineStateHolder;

    private int r_CurrentStateId
    {
        get { return stateMachineStateHolder.CurrentStateId; }
        set { stateMachineStateHolder.CurrentStateId = value; }
    }

    private int r_CurrentStateClipIndex
    {
        get { return stateMachineStateHolder.CurrentStateClipIndex; }
        set { stateMachineStateHolder.CurrentStateClipIndex = value; }
    }

    private int r_CurrentClipFrame
    {
        get { return stateMachineStateHolder.CurrentClipFrame; }
        set { stateMachineStateHolder.CurrentClipFrame = value; }
    }

    private int r_CurrentClipIndex
    {
        get { return stateMachineStateHolder.CurrentClipIndex; }
        set { stateMachineStateHolder.CurrentClipIndex = value; }
    }

    /// <summary>
    /// Raised by SetInteger after the value is stored; EHClipData subscribes to follow its
    /// alternating-clip property.
    /// </summary>
    public UnityAction<int, int> OnIntValueChangedDel;

    public UnityAction<int> OnStateChangedDel; // returns what the new state is

    [SerializeField]
    private TextAsset StateMachineJson; // Json for state machines

    [SerializeField]
    private List<EHState> AllValidStates; // Script state assets the ehstatemahcine can be in

    [SerializeField]
    private EHAnimClipEvent[] ClipEvents = System.Array.Empty<EHAnimClipEvent>();

    private Animator Anim; // reference to the actual animator component (which is on the sprite)

    // Mapping from hashed state name to state data scriptable object instance
    private Dictionary<int, EHState> InstanceStateMap = new Dictionary<int, EHState>();

    // Quick copy of JSON hash lookup.
    private Dictionary<int, State> JsonStateMap = new Dictionary<int, State>();

    // Mapping from hashed property name to property value
    private Dictionary<int, AnimPropertyValue> PropertyValues = new Dictionary<int, AnimPropertyValue>();

    /// <summary>
    /// Holds at most one entry per property, because SetTrigger refreshes an existing entry instead
    /// of adding another.
    /// </summary>
    private List<FBufferedInput> BufferedInputs = new List<FBufferedInput>();



    // sprite renderer of the char
    private SpriteRenderer ActorSprite;

    // clip animation that is actively playing also stored in scriptable object instance version.
    private EHState CurrentClip;

    // Any state transition data
    private EHState AnyState;

    // the id of the default state which is a hased string of its name
    private int DefaultStateId;

    protected override void Awake()
    {
        base.Awake();
        Anim = GetComponent<Animator>();
        ActorSprite = GetComponentInChildren<SpriteRenderer>();
        // Disabled so it never advances by itself; frames are posed explicitly with Play followed
        // by Update(0).
        Anim.enabled = false;
        InitializeStateMachine();
        stateMachineStateHolder = new EHStateMachineStateHolder();
        // Re-enabling the actor sends it back to the default state through ResetToDefault.
        AssociatedActor.OnActorEnabled += OnActorEnabled;

    }

    private void OnActorEnabled(bool IsEnabled)
    {
        if(IsEnabled)
        {
            ResetToDefault();
        }
    }


    private void OnDestroy()
    {
     
        AssociatedActor.OnActorEnabled -= OnActorEnabled;
        // The state objects were created or cloned at runtime, so they are destroyed along with
        // this component.
        Destroy(AnyState);
        foreach (KeyValuePair<int, EHState> MapValue in InstanceStateMap)
        {
            Destroy(MapValue.Value);
        }
    }

    public void Tick()
    {
      

        // With no elapsed actor time the animation and state stay frozen, but buffered triggers
        // below still count down.
        if (ActorDeltaTime > 0.0f)
        {
            UpdateAnimationFrame();
        }
        
        UpdateBufferedInputs();

    }

    public void UpdateAnimationFrame()
    {
        // Transitions resolve before posing, so a state entered this tick is shown at its first
        // frame in the same tick.
        EvaluateTransitionState();
        int ClipHash;
        float ClipTime;
        CurrentClip.GetClipData(out ClipHash, out ClipTime);
        // Layer 0 at the clip's normalized time; the zero-delta Update applies the pose without
        // advancing time.
        Anim.Play(ClipHash, 0, ClipTime);
        Anim.Update(0.0f);
        // The counter advances after posing, so the frame shown is the one before the increment.
        CurrentClip.TickState();
    }


    private void UpdateBufferedInputs()
    {
        if (BufferedInputs.Count == 0)
        {
            return;
        }

        // Walks backwards so RemoveAt inside the loop skips no entry. A trigger buffered for 3
        // frames reads 2, 1, then 0 on the third tick, when it is reset and removed.
        for (int BufferedInputIndex = BufferedInputs.Count-1;  BufferedInputIndex >= 0; BufferedInputIndex--)
        {
            BufferedInputs[BufferedInputIndex].BufferedFrames--;
            if(BufferedInputs[BufferedInputIndex].BufferedFrames <= 0)
            {
                CancelBufferedInput(BufferedInputIndex);
                continue;
            }
        }
        
    }

    public void CancelBufferedInput(int BufferIndex)
    {
        // Clearing the trigger along with the entry makes an unconsumed buffered input expire.
        ResetTrigger(BufferedInputs[BufferIndex].PropertyId);
        BufferedInputs.RemoveAt(BufferIndex);
    }

    public void CancelBufferedInputByPropertyId(int PropertyId)
    {
        for (int BufferedInputIndex = 0; BufferedInputIndex < BufferedInputs.Count; BufferedInputIndex++)
        {
            if(BufferedInputs[BufferedInputIndex].PropertyId == PropertyId)
            {
                CancelBufferedInput(BufferedInputIndex);
                // Stopping at the first match is enough, as SetTrigger keeps one entry per
                // property.
                break;
            }

        }
    }



    // Revaluates which state transition we are in. This is what drives state machines.
    private void EvaluateTransitionState()
    {
        int NewStateId;
        // AnyState transitions take priority; an id of 0 means no transition fired.
        NewStateId = AnyState.EvaluateExitState();
        if (NewStateId != 0)
        {
            SetState(NewStateId);
            return;
        }

        NewStateId = CurrentClip.EvaluateExitState();
        if (NewStateId != 0)
        {
            SetState(NewStateId);
            return;
        }
    }



    private void InitializeStateMachine()
    {
        if (StateMachineJson == null)
        {
            Debug.LogWarning("There is no StateMachine Json Attached....");
            return;
        }

        // JsonUtility fills only the fields that match the serializable classes above.
        StateMachine FileStateMachine = JsonUtility.FromJson<StateMachine>(StateMachineJson.text);
        DefaultStateId = Animator.StringToHash(FileStateMachine.DefaultState);

        if (FileStateMachine.AnimProperties != null)
        {
            foreach (AnimProperty Prop in FileStateMachine.AnimProperties)
            {

                int PropertyKey = Animator.StringToHash(Prop.PropertyName);
                // For duplicate property names the first declaration wins; duplicate state names
                // below are handled the same way.
                if (PropertyValues.ContainsKey(PropertyKey))
                {
                    Debug.LogWarning("InitializeStateMachine - Duplicate Value Detected: " + Prop.PropertyName);
                    continue;
                }

                AnimPropertyValue Value = new AnimPropertyValue();
                Value.PropertyType = Prop.PropertyType;
                // Values start zeroed: triggers and bools false, ints and floats 0.
                PropertyValues.Add(PropertyKey, Value);
            }
        }

        if (FileStateMachine.States != null)
        {
            foreach (State StateData in FileStateMachine.States)
            {
                int StateKey = Animator.StringToHash(StateData.StateName);
                if (JsonStateMap.ContainsKey(StateKey))
                {
                    Debug.LogWarning("InitializeStateMachine - Duplicate State Detected: " + StateData.StateName);
                    continue;
                }
                JsonStateMap.Add(StateKey, StateData);

            }
        }

        if (FileStateMachine.Transitions != null)
        {
            foreach (State TransitionStateData in FileStateMachine.Transitions)
            {

                int StateKey = Animator.StringToHash(TransitionStateData.StateName);
                if (JsonStateMap.ContainsKey(StateKey))
                {
                    Debug.LogWarning("InitializeStateMachine - Duplicate State Detected: " + TransitionStateData.StateName);
                    continue;
                }

                JsonStateMap.Add(StateKey, TransitionStateData);
                // Pass-through nodes are built in code instead of being cloned from an asset.
                EHStateTransition TransitionClip = ScriptableObject.CreateInstance<EHStateTransition>();
                TransitionClip.InitializeState(this, TransitionStateData);
                InstanceStateMap.Add(StateKey, TransitionClip);
            }
        }

        if (FileStateMachine.AnyState != null)
        {
            AnyState = ScriptableObject.CreateInstance<EHStateTransition>();
            AnyState.InitializeState(this, FileStateMachine.AnyState);
        } else
        {
            // Without AnyState in the JSON an EHStateNull instance is created, so AnyState is not
            // null when EvaluateTransitionState calls it.
            AnyState = ScriptableObject.CreateInstance<EHStateNull>();
        }

   
        // With no assets listed the default state is never entered and CurrentClip stays null.
        if (AllValidStates.Count <= 0)
        {
            Debug.LogWarning("No Valid States setup");
            return;
        }


        foreach (EHState StateTransitionClipData in AllValidStates)
        {
            // Create local runtime instance
            EHState RuntimeClipData = Instantiate(StateTransitionClipData);

            // The asset's StateId comes from OnValidate hashing the asset name, so an asset
            // matches only when its name equals a JSON state name.
            if (!JsonStateMap.ContainsKey(StateTransitionClipData.StateId))
            {
                Debug.LogError("Key Missing For State: " + StateTransitionClipData.name);
                continue;
            }

            // Initialization writes into the clone, leaving the asset itself unchanged.
            RuntimeClipData.InitializeState(this, JsonStateMap[StateTransitionClipData.StateId]);
            InstanceStateMap.Add(StateTransitionClipData.StateId, RuntimeClipData);
        }

        // Set default state and play
        SetState(DefaultStateId);
    }



    public EHAnimClipEvent GetClipEventForClipId(AnimationClip Clip)
    {
        // Matches by clip reference; returns null when no listed event holds the clip, and
        // EHClipData then skips frame events.
        foreach(EHAnimClipEvent ClipEvent in ClipEvents)
        {
            if (ClipEvent.Clip == Clip)
            {
                return ClipEvent;
            }
        }

        return null;

    }

    // sets new state and calls necessary enter and exit events
    private void SetState(int NewStateId)
    {
        // 0 is what EvaluateExitState returns for no transition, so it can never be a target.
        if (NewStateId == 0)
        {
            Debug.LogWarning("Attempting to Set an invalid state id: " + NewStateId);
            return;
        }

        InstanceStateMap.TryGetValue(NewStateId, out EHState NewStateClip);
        // Unknown ids are ignored, and the current state stays active with no exit or enter calls.
        if (!NewStateClip)
        {
            return;
        }

        CurrentClip?.OnStateExit();
        CurrentClip = NewStateClip;

        // Pass-through nodes are not entered: their transitions are evaluated at once, so one tick
        // can chain through several nodes to a real state. OnStateEnter and OnStateChangedDel are
        // skipped for the node itself.
        if(CurrentClip.StateType == EStateType.StateTransition)
        {
            EvaluateTransitionState();
        } else
        {
            CurrentClip.OnStateEnter();
            OnStateChangedDel?.Invoke(CurrentClip.StateId);
        }


    }


    public void ResetToDefault()
    {
        SetState(DefaultStateId);
        int ClipHash;
        float ClipTime;
        CurrentClip.GetClipData(out ClipHash, out ClipTime);
        Anim.Play(ClipHash);
        Anim.Update(0.0f);

        foreach (KeyValuePair<int, AnimPropertyValue> KVP in PropertyValues)
        {
            KVP.Value.ResetPropertyValue();
        }
    }

    public AnimPropertyValue GetAnimProperty(int PropertyId)
    {
        // Throws KeyNotFoundException for an undeclared id; transition conditions rely on every
        // property they reference being declared.
        return PropertyValues[PropertyId];
    }

    public void PlayState(string StateName)
    {
        PlayState(Animator.StringToHash(StateName));
    }

    public void PlayState(int StateHash)
    {
        SetState(StateHash);
    }

    public int GetCurrentAnimationId()
    {
        if (CurrentClip)
        {
            return CurrentClip.StateId;
        }

        return 0;
    }

    public void SetDrawOrder(EDrawOrder DrawOrder)
    {
        this.DrawOrder = DrawOrder;
        // Only TopCharacter and BottomCharacter change the sorting order; other values are just
        // recorded.
        if (DrawOrder == EDrawOrder.TopCharacter)
        {
            ActorSprite.sortingOrder = 1;
        }
        if (DrawOrder == EDrawOrder.BottomCharacter)
        {
            ActorSprite.sortingOrder = 0;
        }
    }

   

    public void GetCurrentAnimationStateInfo(out AnimatorStateInfo StateInfo)
    {
        StateInfo = Anim.GetCurrentAnimatorStateInfo(0);
    }

    public EHState GetStateById(int StateId)
    {
        if (!InstanceStateMap.ContainsKey(StateId))
        {
            return null;
        }

        return InstanceStateMap[StateId];
    }

    public MonoBehaviour BaseBehaviour => this;

    [Header("Debug")]
    [SerializeField] private bool DebugShowTransitions;
    [SerializeField] private bool DebugShowState;
    [SerializeField] private bool DebugShowTransitionEvents;



    private void ShowDebugAnimation()
    {
        if (!DebugShowState)
        {
            return;
        }

        EHDebugUI.Instance.PrintMessage(CurrentClip.DebugString(), 0.0f);
    }



    public void SetFloat(int PropertyId, float Value)
    {
        // AnimPropertyValue is a struct, so each setter reads a copy, changes it and writes it
        // back into the dictionary.
        if (!PropertyValues.ContainsKey(PropertyId))
        {
            Debug.LogWarning("Could not find Property Id: " + PropertyId);
            return;
        }

        AnimPropertyValue Property = PropertyValues[PropertyId];
        Property.FloatValue = Value;
        PropertyValues[PropertyId] = Property;
    }

    public float GetFloat(int PropertyId)
    {
        return PropertyValues[PropertyId].FloatValue;
    }

    public void SetInteger(int PropertyId, int Value)
    {
        if (!PropertyValues.ContainsKey(PropertyId))
        {
            Debug.LogWarning("Could not find Property ID: " + PropertyId);
            return;
        }

        AnimPropertyValue Property = PropertyValues[PropertyId];
        Property.IntValue = Value;
        PropertyValues[PropertyId] = Property;

        // Only SetInteger notifies; SetBool and SetFloat raise no event.
        OnIntValueChangedDel?.Invoke(PropertyId, Value);
    }

    public void SetInteger(string PropertyId, int Value)
    {
        SetInteger(Animator.StringToHash(PropertyId), Value);
    }


    public int GetInteger(int PropertyId)
    {
        return PropertyValues[PropertyId].IntValue;
    }

    public int GetInteger(string PropertyId)
    {
        return GetInteger(Animator.StringToHash(PropertyId));
    }

    public void SetTrigger(int PropertyId, int BufferedFrames = -1)
    {
        // Triggers share the bool storage, with 1 meaning set. Without a positive BufferedFrames
        // the trigger stays set until a transition consumes it or ResetTrigger runs.
        SetBool(PropertyId, true);
        if (BufferedFrames > 0)
        {
            for (int BufferedInputIdx = 0; BufferedInputIdx < BufferedInputs.Count; BufferedInputIdx++)
            {
                if(BufferedInputs[BufferedInputIdx].PropertyId == PropertyId)
                {
                    // Triggering again refreshes the window instead of adding a second entry.
                    BufferedInputs[BufferedInputIdx].BufferedFrames = BufferedFrames;
                    return;
                }
            }
            BufferedInputs.Add(new FBufferedInput() { PropertyId = PropertyId, BufferedFrames = BufferedFrames });
        }

    }

    public void ResetTrigger(int PropertyId)
    {
        SetBool(PropertyId, false);
    }

    public bool GetTrigger(int PropertyId)
    {
        return GetBool(PropertyId);
    }
  
    public void SetBool(int PropertyId, bool Value)
    {
        if (!PropertyValues.ContainsKey(PropertyId))
        {
            Debug.LogWarning("Could not find Property ID: " + PropertyId);
            return;
        }

        AnimPropertyValue Property = PropertyValues[PropertyId];
        Property.IntValue = Value ? 1 : 0;
        PropertyValues[PropertyId] = Property;
    }

    public bool GetBool(int PropertyId)
    {
        return PropertyValues[PropertyId].BoolValue;
    }

    public bool GetBool(string PropertyId)
    {
        return GetBool(Animator.StringToHash(PropertyId));
    }


    public EHStateHolder SaveStateHolder()
    {
        // The out arguments write straight into the holder's fields.
        CurrentClip.GetStateReloadData(out stateMachineStateHolder.CurrentStateClipIndex, out stateMachineStateHolder.CurrentClipFrame, out stateMachineStateHolder.CurrentClipIndex);
        // Properties are copied by value into a new array, in dictionary enumeration order.
        stateMachineStateHolder.SerializedProperties = new FPropertySerializeData[PropertyValues.Count];
        r_CurrentStateId = CurrentClip.StateId;

        int PropertyIndex = 0;
        foreach (KeyValuePair<int, AnimPropertyValue> KVP in PropertyValues)
        {
            stateMachineStateHolder.SerializedProperties[PropertyIndex++] = new FPropertySerializeData{ PropertyId = KVP.Key, Value = KVP.Value };
        }

        // Saving the delegates lets a load restore the subscriptions present at save time.
        stateMachineStateHolder.OnStateChangedDel = OnStateChangedDel;
        stateMachineStateHolder.OnIntValueChangedDel = OnIntValueChangedDel;

        // Returns this component's own holder, which the next save overwrites in place.
        return stateMachineStateHolder;
    }

    public void LoadStateHolder(EHStateHolder ReloadState)
    {
        // The given holder becomes the live one, so the r_ properties below read the saved values.
        stateMachineStateHolder = (EHStateMachineStateHolder)ReloadState;
        // Clears the outgoing state's counters without calling OnStateExit; the restored state is
        // likewise not re-entered.
        CurrentClip.ResetStateForReload();
        CurrentClip = GetStateById(r_CurrentStateId);
        CurrentClip.LoadStateReloadData(r_CurrentStateClipIndex, r_CurrentClipFrame, r_CurrentClipIndex);

        OnStateChangedDel = stateMachineStateHolder.OnStateChangedDel;
        OnIntValueChangedDel = stateMachineStateHolder.OnIntValueChangedDel;

        foreach(FPropertySerializeData SerializedProperty in stateMachineStateHolder.SerializedProperties)
        {
            PropertyValues[SerializedProperty.PropertyId] = SerializedProperty.Value;
        }
        // The Animator is re-posed only while the actor is active.
        if (GetIsActorActive())
        {
            int ClipHash;
            float ClipTime;
            CurrentClip.GetClipData(out ClipHash, out ClipTime);
            Anim.Play(ClipHash, 0, ClipTime);
            Anim.Update(0.0f);
        }
    }
}
