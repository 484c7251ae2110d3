/*
 * Decorator that never finishes: when its child stops running, with success or failure, the child
 * is ended and restarted and the node reports Running.
 */
using UnityEngine;

namespace ProjectHolo.AIBehaviour.DecoratorNode
{
public class EHRepeaterNode : EHDecoratorNode
{
    public override ENodeStatus ProcessNode()
    {
        if(ActiveChild.ProcessNode() == ENodeStatus.Running)
        {
            return ENodeStatus.Running;
        }

        ActiveChild.OnEndNodeProcess();
        ActiveChild.OnBeginNodeProcess(Context);

        return ENodeStatus.Running;
    }
}
}
