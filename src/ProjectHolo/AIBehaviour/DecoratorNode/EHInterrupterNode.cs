/*
 * Decorator that returns its child's status each tick until OnNodeInterrupted is called, then
 * returns the status passed there without ticking the child; starting the node again clears the
 * interruption.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ProjectHolo.AIBehaviour.DecoratorNode
{
public class EHInterrupterNode : EHDecoratorNode
{
    private bool IsInterrupted;
    private ENodeStatus InterruptedStatus;
    private UnityAction<ENodeStatus> InterrupterEvent;

    public EHInterrupterNode(UnityAction<ENodeStatus> InterrupterEvent)
    {
        this.InterrupterEvent = InterrupterEvent;
    }

    public override void OnBeginNodeProcess(EHBlackboard Context)
    {
        base.OnBeginNodeProcess(Context);

        // Cleared after the base call so each new run starts uninterrupted.
        IsInterrupted = false;
    }   
    
    public override ENodeStatus ProcessNode()
    {
        if(IsInterrupted)
        {
            return InterruptedStatus;
        }

        return ActiveChild.ProcessNode();
    }

    public void OnNodeInterrupted(ENodeStatus Status)
    {
        IsInterrupted = true;
        InterruptedStatus = Status;
    }
}
}
