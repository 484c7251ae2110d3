using UnityEngine;

namespace ProjectHolo.AIBehaviour.DecoratorNode
{
public class HEInverterNode : EHAINode
{
    public override ENodeStatus ProcessNode()
    {
        ENodeStatus CurrentStatus = ActiveChild.ProcessNode();
        switch(CurrentStatus)
        {
            case ENodeStatus.Running:
            return ENodeStatus.Running;
            case ENodeStatus.Success:
            return ENodeStatus.Success;
            default:
            return ENodeStatus.Failure;
        }

        
    }
    
}
} 
