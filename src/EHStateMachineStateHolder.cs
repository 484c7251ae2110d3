/*
 * Serializable snapshot of a state machine's position: current state, clip and frame indices, and
 * serialized properties, plus delegates for state and int-value changes.
 */
using System;


[Serializable]
public class EHStateMachineStateHolder : EHStateHolder
{
    public int CurrentStateId;
    public int CurrentStateClipIndex;
    public int CurrentClipFrame;
    public int CurrentClipIndex;
    public FPropertySerializeData[] SerializedProperties;

    public UnityEngine.Events.UnityAction<int> OnStateChangedDel;
    public UnityEngine.Events.UnityAction<int, int> OnIntValueChangedDel;
}
