/*
 * Schedules callbacks for a future game-state frame, using a priority queue ordered by end frame.
 * SetTimedEvent converts seconds to frames at the fixed step and pushes a node, and each Tick pops
 * at most one due node and invokes it. Saving exports the queue to an array on a reused holder;
 * loading clears the queue and pushes that array back.
 */
using System;
using VeldeTra.ProjectHolo.Collections;
using UnityEngine;

public class EHWorldTimeManager : MonoBehaviour, ITickable, ISerializable
{
    public class WorldTimerState : EHStateHolder
    {
        public FWorldTimerNode[] TimedEventNodeList;
    }

    private WorldTimerState worldTimerState = new WorldTimerState();

    EHPriorityQueue<FWorldTimerNode> TimedEventNodeList = new EHPriorityQueue<FWorldTimerNode>(true);

    public void Tick()
    {
        if (!TimedEventNodeList.IsEmpty())
        {
            // Only the head is checked per tick, so events due on the same frame fire on
            // consecutive ticks.
            if (TimedEventNodeList.Peek().EndFrame <= EHGameInstance.Instance.GameState.r_CurrentFrame)
            {
                TimedEventNodeList.Pop().OnTimerEndEvent();

            }
        }
    }

    public MonoBehaviour BaseBehaviour { get { return this; } }

    public EHStateHolder SaveStateHolder()
    {
        worldTimerState.TimedEventNodeList = TimedEventNodeList.ToArray();
        return worldTimerState;
    }

    public void LoadStateHolder(EHStateHolder ReloadState)
    {
        worldTimerState = (WorldTimerState)ReloadState;
        TimedEventNodeList.Clear();
        for (int i = 0; i < worldTimerState.TimedEventNodeList.Length; i++)
        {
            TimedEventNodeList.Push(worldTimerState.TimedEventNodeList[i]);
        }
    }

    public void SetTimedEvent(float TimerInSeconds, Action OnTimerEndEvent)
    {
        FWorldTimerNode NewNode;
        // Example: 0.5 seconds at a fixed step of 1/60 ends 30 frames after the current frame.
        NewNode.EndFrame = EHGameInstance.Instance.GameState.r_CurrentFrame + Mathf.RoundToInt(TimerInSeconds / EHTime.FixedDeltaTime);
        NewNode.OnTimerEndEvent = OnTimerEndEvent;
        TimedEventNodeList.Push(NewNode);
    }

    public void CancelTimedEvent()
    {
    }
    
    void OnTimedEventComplete()
    {
        
    }
}
