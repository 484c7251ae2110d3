/*
 * Leaf that finishes in one tick with Success when ConditionalEvent returns true, otherwise
 * Failure.
 */
using System;
using UnityEngine;

namespace ProjectHolo.AIBehaviour.LeafNode
{
public class EHConditionalNode : EHLeafNode
{
    public Func<bool> ConditionalEvent;
    public override ENodeStatus ProcessNode()
    {
        return ConditionalEvent.Invoke() ? ENodeStatus.Success : ENodeStatus.Failure;
    }
}
}
