using System;
using System.Collections.Generic;
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "ActorState", menuName = "StateMachine/ActorState", order = 1)]
public class EHState : ScriptableObject
{
    [SerializeField] protected FPropertyData[] ConsumeTriggersOnEnter = Array.Empty<FPropertyData>();
    [SerializeField] protected FPropertyData[] ActivateBoolsOnEnter = Array.Empty<FPropertyData>();
    
    // list of animations that we want to play within this state, if 2 or more animations are looping then they will be alternating each other based on
    // what property is currently set. ie. will be looping back and forth with punching left and right if the Property is PW_PunchIndex and the Left and Right 
    // punch animations were within the list
    [SerializeField] protected EHClipData[] ClipDataList;
    
    // dont cache this state because it has MoveToClipIndex being used that might break this state
    public bool DoNotCache;

    [SerializeField] private bool isGrabState;
    public bool IsGrabState
    {
        get { return isGrabState; }
    }
    
    public EStateType StateType { get; protected set; }

    public UnityAction OnStateEnterDel;
    public UnityAction OnStateExitDel;

    [HideInInspector] public int StateId;

    private string DebugStringName;
    
    protected int CurrentIndex = -1;
    
    private List<EHTransition> Transitions = new List<EHTransition>();
    
    protected EHStateMachine StateMachine { get; private set; }
    
    protected virtual void Awake()
    {
        for (int i = 0; i < ConsumeTriggersOnEnter.Length; ++i)
        {
            ConsumeTriggersOnEnter[i].PropertyId = Animator.StringToHash(ConsumeTriggersOnEnter[i].PropertyName);
        }

        for (int i = 0; i < ActivateBoolsOnEnter.Length; ++i)
        {
            ActivateBoolsOnEnter[i].PropertyId = Animator.StringToHash(ActivateBoolsOnEnter[i].PropertyName);
        }
    }

    private void OnValidate()
    {
        StateId = Animator.StringToHash(name);
    }

    [Serializable]
    protected struct FPropertyData
    {
        public string PropertyName;
        [HideInInspector] public int PropertyId;
    }
    
    public void InitializeState(EHStateMachine StateMachine, State StateData)
    {
        StateId = Animator.StringToHash(StateData.StateName);
        this.StateMachine = StateMachine;
        DebugStringName = StateData.StateName;

        if (ClipDataList != null)
        {
            foreach (EHClipData Clip in ClipDataList)
            {
                Clip.InitializeClipData(StateMachine);
            }
        }

        if (StateData.Transitions != null)
        {
            foreach (var Transition in StateData.Transitions)
            {
                Transitions.Add(new EHTransition(Transition, StateMachine));
            }
        }
    }

    public virtual void OnStateEnter()
    {
        // consume any buffered triggers that are consumed on enter 
        foreach (var Property in ConsumeTriggersOnEnter)
        {
            StateMachine.CancelBufferedInputByPropertyId(Property.PropertyId);
        }

        foreach (var Property in ActivateBoolsOnEnter)
        {
            StateMachine.SetBool(Property.PropertyId, true);
        }

        SetClipIndex(0);
        OnStateEnterDel?.Invoke();
    }

    private void SetClipIndex(int ClipIndex)
    {
        if (CurrentIndex == ClipIndex)
        {
            return;
        }

        if (CurrentIndex >= 0 && ClipDataList != null)
        {
            ClipDataList[CurrentIndex].OnClipEnd();
        }

        CurrentIndex = ClipIndex;

        if (CurrentIndex >= ClipDataList.Length)
        {
            Debug.Log("CurrentIndex: "+ CurrentIndex.ToString());
        }

        if (CurrentIndex >= 0)
        {
            ClipDataList[CurrentIndex].OnClipBegin();
        }       
    }

    public void TickState()
    {
        CheckMoveToNextClip();
        ClipDataList[CurrentIndex].TickClipTime();
    }
    
    public void GetClipData(out int AnimationHash, out float AnimationTime)
    {
        ClipDataList[CurrentIndex].GetClipData(out AnimationHash, out AnimationTime);
    }

    private void CheckMoveToNextClip()
    {
        // more clips to go
        if (CurrentIndex < ClipDataList.Length - 1 && ClipDataList[CurrentIndex].IsEndOfClip())
        {
            SetClipIndex(CurrentIndex + 1);
        }
    }
    
    // For example when you go to a normal attack, when the combo window happens we need to 
    // put ourselves back in the movement state, this may be able to be removed if we can
    // react fast enough.
    public virtual void OnStateExit()
    {
        SetClipIndex(-1);

        foreach (var Property in ActivateBoolsOnEnter)
        {
            StateMachine.SetBool(Property.PropertyId, false);
        }

        OnStateExitDel?.Invoke();
    }
    private int GetCurrentIndex()
    {
        return CurrentIndex;
    }

    private bool IsEndOfState()
    {
        return CurrentIndex >= ClipDataList.Length - 1 && ClipDataList[CurrentIndex].IsEndOfClip();
    }

    public virtual int EvaluateExitState()
    {
        return EvaluateExitTransition()?.StateId ?? 0;
    }

    protected EHTransition EvaluateExitTransition()
    {
        foreach (var Transition in Transitions)
        {
            if(Transition.EvaluateExitConditions(StateMachine))
            {
                // these are an exact match if they match
                if (Transition.ExitClipIndex >= 0 && GetCurrentIndex() != Transition.ExitClipIndex)
                {
                    continue;
                }

                if (!Transition.HasExitTime || IsEndOfState())
                {
                    Transition.ResetTriggerVariables(StateMachine);
                    return Transition;
                }
            }
        }
        return null;
    } 

    public void GetStateReloadData(out int CurrentStateClipIndex, out int CurrentClipFrame, out int CurrentClipIndex)
    {
        CurrentStateClipIndex = CurrentIndex;
        CurrentClipFrame = ClipDataList[CurrentIndex].CurrentTime;
        CurrentClipIndex = ClipDataList[CurrentIndex].CurrentClipIndex;
    }

    public void LoadStateReloadData(int CurrentStateClipIndex, int CurrentClipFrame, int CurrentClipIndex)
    {
        CurrentIndex = CurrentStateClipIndex;
        ClipDataList[CurrentIndex].CurrentTime = CurrentClipFrame;
        ClipDataList[CurrentIndex].CurrentClipIndex = CurrentClipIndex;
    }

    public void ResetStateForReload()
    {
        ClipDataList[CurrentIndex].CurrentTime = 0;
        ClipDataList[CurrentIndex].CurrentClipIndex = 0;
        CurrentIndex = -1;
    }

    public virtual string DebugString()
    {
        return $"State Name: {DebugStringName}\nState Hash: {StateId}\nState Time: {ClipDataList[CurrentIndex].CurrentTime * EHTime.FixedDeltaTime:0.000}";
    }
}
