/*
 * Behaviour-tree AI controller base: each tick raises button events, then processes the tree,
 * which must be assigned first.
 */
using ProjectHolo.AIBehaviour;
using UnityEngine;

public class EHAIController2_0 : EHBaseController
{
    protected EHAIBehaviorTree BehaviorTree;
    
    public override void Tick()
    {
        base.Tick();
        BehaviorTree.ProcessNode();
    }

    protected virtual void InitializeBehaviorTree()
    {
        
    }
}
