/*
 * Leaf reporting Running until the game state's current frame reaches GameFrameEndTime, then
 * Success; the frame equal to the end time already succeeds.
 */
using UnityEngine;

namespace ProjectHolo.AIBehaviour.LeafNode
{
public class EHWaitNode : EHLeafNode
{
    private int GameFrameEndTime;

    public override void OnBeginNodeProcess(EHBlackboard Context)
    {
        base.OnBeginNodeProcess(Context);

    }
    public override ENodeStatus ProcessNode()
    {
        return EHGameInstance.Instance.GameState.r_CurrentFrame >= GameFrameEndTime ? 
                ENodeStatus.Success : ENodeStatus.Running;
           
    }
}  
}
