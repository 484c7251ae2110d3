/*
 * Tries children in order until one succeeds: a child's success clears the active child and
 * returns Success, a failure moves on to the next child and reports Running, and failure of the
 * last child returns Failure.
 */
using UnityEngine;

namespace ProjectHolo.AIBehaviour.CompositeNode
{
public class EHSelectorNode : EHCompositeNode
{
    
    public override ENodeStatus ProcessNode()
    {
       
        ENodeStatus CurrentStatus = ActiveChild.ProcessNode();

        switch (CurrentStatus)
        {
            case ENodeStatus.Running:
                return ENodeStatus.Running;
            case ENodeStatus.Success:
                SetActiveChild(-1);
                return ENodeStatus.Success;
            default:
                SetActiveChild(ActiveChildIndex + 1);

                // Null means the index ran past the last child.
                if(ActiveChild == null)
                {
                    return ENodeStatus.Failure;
                }

                /* If The previous Node Failed, but we activated a following node
                set ourselves to Running */
                return ENodeStatus.Running;
        }
    }
    
}
}
