/*
 * Decorator that swaps its child's Success and Failure and passes Running through.
 */
using UnityEngine;

namespace ProjectHolo.AIBehaviour.DecoratorNode
{
public class HEInverterNode : EHDecoratorNode
{
    public override ENodeStatus ProcessNode()
    {
        ENodeStatus CurrentStatus = ActiveChild.ProcessNode();
        switch(CurrentStatus)
        {
            case ENodeStatus.Running:
            return ENodeStatus.Running;
            case ENodeStatus.Success:
            return ENodeStatus.Failure;
            // Failure, and any other status not matched above, becomes Success.
            default:
            return ENodeStatus.Success;
        }

        
    }
    
}
} 
