/*
 * Runs children in order until one fails: a failure clears the active child and returns Failure,
 * and a success moves to the next child, returning Success only after the last child succeeds.
 */
using UnityEngine;

namespace ProjectHolo.AIBehaviour.CompositeNode
{
public class EHSequencerNode : EHCompositeNode 
{
    public override ENodeStatus ProcessNode()
    {
        ENodeStatus CurrentStatus = ActiveChild.ProcessNode();
        switch(CurrentStatus)
        {
            case ENodeStatus.Running:
                return ENodeStatus.Running;
            case ENodeStatus.Failure:
                SetActiveChild(-1);
                return ENodeStatus.Failure;
            default:
                SetActiveChild(ActiveChildIndex + 1);
                
                if(ActiveChild == null)
                {
                    return ENodeStatus.Success;
                }

                return ENodeStatus.Running;
        }
    }
}
}
