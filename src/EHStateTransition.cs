using UnityEngine;


[CreateAssetMenu(fileName = "TransitionState", menuName = "StateMachine/TransitionState", order = 1)]
public class EHStateTransition : EHState
{
    protected override void Awake()
    {
        // Base Awake sets it to clip so we want to override it after
        base.Awake();
        StateType = EStateType.StateTransition;
    }
}
