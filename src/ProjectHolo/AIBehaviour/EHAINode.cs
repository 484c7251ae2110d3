/*
 * Base for behavior tree nodes: a node holds children, the blackboard passed when it was begun,
 * and at most one active child; switching the active child ends the old one and begins the new one
 * with this node's blackboard.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ProjectHolo.AIBehaviour
{
public abstract class EHAINode
{
    public string NodeId;
    public List<EHAINode> Children = new List<EHAINode>();
    public EHBlackboard Context;
    public abstract ENodeStatus ProcessNode();

    public ENodeStatus NodeStatus { get; private set; }
    public EHAINode ActiveChild { get; private set; }

    public int ActiveChildIndex{ get; private set; }

    public virtual void OnBeginNodeProcess(EHBlackboard Context)
    {
        this.Context = Context;
    }

    public virtual void OnEndNodeProcess()
    {
        
    }

    public virtual void AddChild(EHAINode Node)
    {
        Debug.LogWarning("No Child Should be added to this type of AINode");
    }

    public void SetActiveChild(int ChildIndex)
    {
        EHAINode ChildNode;
        if(ChildIndex < 0)
        {
            ChildNode = null;
        }
        else if(ChildIndex >= Children.Count)
        {
            ChildNode = null;
        }
        else
        { 
            ChildNode = Children[ChildIndex];
        }

        // Begin and end run only on a real change, so reselecting the current child does not
        // restart it.
        if(ChildNode != ActiveChild)
        {
            ActiveChild?.OnEndNodeProcess();
            ChildNode?.OnBeginNodeProcess(Context);
            ActiveChild = ChildNode;
        }

        // Kept even when out of range, e.g. -1 or Count, while ActiveChild is null.
        ActiveChildIndex = ChildIndex;
    }

    public void ResetNode()
    {
        OnEndNodeProcess();
        OnBeginNodeProcess(Context);
    }
}
}
