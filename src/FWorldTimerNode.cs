/*
 * Timer entry ordered by end frame: CompareTo returns the frame difference, so earlier frames sort
 * first, and a null or non-node argument yields -1.
 */
using System;

public struct FWorldTimerNode : IComparable
{
    public int EndFrame;
    public Action OnTimerEndEvent;
    
    public int CompareTo(object obj)
    {
        if (obj == null) return -1;
        if (!(obj is FWorldTimerNode))
        {
            return -1;
        }
        return this.EndFrame - ((FWorldTimerNode)obj).EndFrame;
    }
}
