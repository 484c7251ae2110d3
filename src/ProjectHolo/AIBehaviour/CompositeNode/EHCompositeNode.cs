/*
 * Base for composite nodes: starting one makes its first child the active child.
 */
using UnityEngine;

namespace ProjectHolo.AIBehaviour.CompositeNode
{
public abstract class EHCompositeNode : EHAINode
{
    public override void OnBeginNodeProcess(EHBlackboard Context)
    {
        base.OnBeginNodeProcess(Context);
        SetActiveChild(0);
    }
}
}
