/*
 * Holds one clip step of a state: a set of animation clips whose lengths are converted to fixed
 * frames at init, a frame counter advanced each tick, and an index choosing which clip plays. An
 * int property on the state machine can pick that clip on enter, or, through OnIntValueChangedDel,
 * each time it changes. The step ends by running past the clip's frame length or when all
 * conditions of one of its own exit transitions hold. InitializeClipData must run first, and
 * OnClipBegin and OnClipEnd bracket each use.
 */
using System;
using UnityEngine;


[Serializable]
public class EHClipData
{
    [SerializeField] private AnimationClip[] Clips;
    [SerializeField] private string PropertyOffset;
    [SerializeField] private EClipAlternatingType AlternatingClipType;

    private enum EClipAlternatingType
    {
        None,
        EveryTick,
        OnEnter
    }
    
    private int[] ClipHashIds;
    private int[] ClipTime;
    // Index that is used with Alternating Clips to determine which clip is active.
    public int CurrentTime { get; set; }
    public int CurrentClipIndex { get; set; }
    private int PropertyOffsetId;
    
    [SerializeField] private Transition[] ExitTransitions;
    private EHTransition[] Transitions;
    
    private bool HasExitTime;
    private EHStateMachine StateMachine;
    private EHAnimClipEvent ClipEvent;
    
    public void InitializeClipData(EHStateMachine StateMachine)
    {
        ClipEvent = StateMachine.GetClipEventForClipId(Clips[0]);
           
        this.StateMachine = StateMachine;
        ClipHashIds = new int[Clips.Length];
        ClipTime = new int[Clips.Length];
        for (int i = 0; i < Clips.Length; i++)
        {
            // Clip length in whole fixed frames; if FixedDeltaTime were 1/60, a 0.5 s clip would
            // give 30.
            ClipTime[i] = Mathf.RoundToInt(Clips[i].length / EHTime.FixedDeltaTime);
            ClipHashIds[i] = Animator.StringToHash(Clips[i].name);
        }

        // With an empty name PropertyOffsetId keeps its default 0, which OnClipBegin treats as no
        // alternation.
        if (PropertyOffset != string.Empty)
        {
            PropertyOffsetId = Animator.StringToHash(PropertyOffset);
        }

        // Only a non-looping first clip with no exit transitions ends by time; otherwise the exit
        // transitions decide.
        HasExitTime = !Clips[0].isLooping && ExitTransitions.Length == 0;
        if (ExitTransitions.Length == 0)
        {
            Transitions = Array.Empty<EHTransition>(); 
            return;
        }

        Transitions = new EHTransition[ExitTransitions.Length];
        for (int i = 0; i < ExitTransitions.Length; i++)
        {
            Transitions[i] = new EHTransition(ExitTransitions[i], StateMachine);
        }
    }

    public void OnClipBegin()
    {
        CurrentTime = 0;
        if (PropertyOffsetId == 0)
        {
            return;
        }

        switch (AlternatingClipType)
        {
            case EClipAlternatingType.None:
                return;
            case EClipAlternatingType.OnEnter:
                break;
            case EClipAlternatingType.EveryTick:
                // Removed again in OnClipEnd, so the index follows every SetInteger on the
                // property while this step is active.
                StateMachine.OnIntValueChangedDel += OnPropertyUpdatedEvent;
                break;
            default:
                return;
        }
        
        // Both OnEnter and EveryTick start from the property's current value.
        UpdateCurrentIndex(StateMachine.GetInteger(PropertyOffsetId));
    }

    public void OnClipEnd()
    {
        if(AlternatingClipType == EClipAlternatingType.EveryTick)
        {
            StateMachine.OnIntValueChangedDel -= OnPropertyUpdatedEvent;
        }
    }

    public void TickClipTime()
    {
        // Frame events fire for the frame about to be shown, before the counter advances.
        ClipEvent?.PlayEventAtFrame(CurrentTime);
        CurrentTime++;
    }
    
    public bool IsEndOfClip()
    {
        if (HasExitTime)
        {
            // Strict comparison: with 30 frames this turns true only once CurrentTime reaches 31.
            return CurrentTime > ClipTime[CurrentClipIndex];
        }

        foreach (EHTransition Transition in Transitions)
        {
            if (Transition.EvaluateExitConditions(StateMachine))
            {
                return true;
            }
        }
        return false;
    }

    public void GetClipData(out int ClipHashId, out float ClipTime)
    {
        ClipHashId = ClipHashIds[CurrentClipIndex];
        // Normalized time for Animator.Play; frame 15 of 30 gives 0.5.
        ClipTime = (float)CurrentTime / this.ClipTime[CurrentClipIndex];
    }

    public void OnPropertyUpdatedEvent(int PropertyId, int PropertyIntValue)
    {
        if (PropertyId != PropertyOffsetId || AlternatingClipType != EClipAlternatingType.EveryTick)
        {
            return;
        }

        UpdateCurrentIndex(PropertyIntValue);
    }
    
    private void UpdateCurrentIndex(int PropertyOffsetValue)
    {
        // Maps the property value into the clip range with EHMath.Mod and the clip count.
        CurrentClipIndex = EHMath.Mod(PropertyOffsetValue, Clips.Length);
    }

    public int GetClipHashIdAtIndex(int Index)
    {
        return ClipHashIds[Index];
    }
}
