/*
 * Base for decorator nodes wrapping a single child: starting the node activates child 0, ending it
 * ends and clears that child, and AddChild keeps only the first child.
 */
using ProjectHolo.AIBehaviour;
using UnityEngine;

namespace ProjectHolo.AIBehaviour.DecoratorNode
{
public abstract class EHDecoratorNode : EHAINode
{
    public override void OnBeginNodeProcess(EHBlackboard Context)
    {
        base.OnBeginNodeProcess(Context);
        if(Children.Count == 0)
        {
            Debug.LogError("[AI] Decorator Node Must Have At Least One Child");
            // With no children, ActiveChild stays null after starting.
            return;
        }
        SetActiveChild(0);    
    }

    

    public override void AddChild(EHAINode Node)
    {
        if(Children.Count >= 1)
        {
            Debug.LogWarning("Decorator Node Types should now include more than one Child");
            return;
        }

        Children.Add(Node);
    }

    public override void OnEndNodeProcess()
    {
        base.OnEndNodeProcess();
        SetActiveChild(-1);
    }

}
}
