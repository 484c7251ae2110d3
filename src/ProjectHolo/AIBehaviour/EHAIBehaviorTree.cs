/*
 * Node that forwards each tick to RootNode and returns its status.
 */
using ProjectHolo.AIBehaviour;
using UnityEngine;

namespace ProjectHolo.AIBehaviour
{
public class EHAIBehaviorTree : EHAINode
{
    public EHAINode RootNode;

    public override ENodeStatus ProcessNode()
    {
        return RootNode.ProcessNode();
    }
}
}
