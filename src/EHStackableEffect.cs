/*
 * Keeps an integer stack count that callers raise, lower or reset, and reports each new value
 * through OnStackCountUpdatedDel; InitializeEffect marks the effect as stackable.
 */
using UnityEngine;
using UnityEngine.Events;
using VeldeTra.ProjectHolo;

public class EHStackableEffect : EHEffect
{
    public UnityAction<int> OnStackCountUpdatedDel;
    public int StackCount { get; private set; }

    public override void InitializeEffect(EHEffectManagerComponent EffectManager)
    {
        base.InitializeEffect(EffectManager);
        StackType = EStackType.Stackable;
    }

    public void IncrementStack(int Count = 1)
    {
        StackCount += Count;
        OnStackCountUpdated();
    }

    public void DecrementStack(int Count = 1)
    {
        // There is no lower bound, so decrementing past zero gives a negative count.
        StackCount -= Count;
        OnStackCountUpdated();
    }

    public void ResetStack()
    {
        StackCount = 0;
        OnStackCountUpdated();
    }

    /// <summary>
    /// Subclasses that override this must call the base method or invoke the delegate themselves.
    /// </summary>
    public virtual void OnStackCountUpdated()
    {
        OnStackCountUpdatedDel?.Invoke(StackCount);
    }
}
