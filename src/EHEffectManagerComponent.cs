/*
 * Keeps a list of timed status effects on an actor, ticks them each frame, and removes those that
 * flag themselves done. ApplyEffect settles clashes with an existing effect of the same type by
 * its StackType. SingleCount replaces the old effect, Stackable adds to the existing effect's
 * stack instead of adding a new one, and any other type lets both coexist. Removal always ends the
 * effect and returns it to the spawn pool. Save copies the list and the two event delegates into a
 * holder; load adopts them back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EHEffectManagerComponent : EHActorComponent, ITickable, ISerializable
{
    private class EffectManagerStateHolder : EHStateHolder
    {
        public UnityAction<EEffectType> OnEffectAdded;
        public UnityAction<EEffectType> OnEffectRemoved;
        public List<EHEffect> ActiveEffects;
    }
    private EffectManagerStateHolder effectManagerStateHolder;


    public UnityAction<EEffectType> r_OnEffectAdded;
    public UnityAction<EEffectType> r_OnEffectRemoved;
    private List<EHEffect> r_ActiveEffects = new List<EHEffect>();

    protected override void Awake()
    {
        base.Awake();

        effectManagerStateHolder = new EffectManagerStateHolder();
    }

    public void ApplyEffect(EHEffect Effect)
    {
        // Initialised before the conflict check, because IsEffectSameType and StackType are read
        // from the new effect.
        Effect.InitializeEffect(this);

        // If we still have effects in our list, we loop through it to see if we have any conflicts
        if (r_ActiveEffects.Count > 0)
        {
            // Walks backwards because RemoveEffect can shrink the list during the loop.
            for (int i = r_ActiveEffects.Count - 1; i >= 0; --i)
            {
                EHEffect ExistingEffect = r_ActiveEffects[i];

                // If our existing effect and the effect we're trying to apply is the same type, there might be some conflict
                if (Effect.IsEffectSameType(ExistingEffect))
                {
                    switch (Effect.StackType)
                    {
                        case EStackType.SingleCount:
                            // The removed event is suppressed here since the added event for the
                            // replacement follows.
                            RemoveEffect(ExistingEffect, true);
                            break;

                        case EStackType.Stackable:
                            // Since we know they are same type here, we can down cast and increment its stack, only ONE of this can exist
                            (ExistingEffect as EHStackableEffect).IncrementStack(1);
                            // Returns before OnBeginEffect and AddEffect, so the new effect is
                            // never begun or added to the list; it goes back to the spawn pool.
                            EHGameInstance.Instance.SpawnPoolManager.DespawnEffect(Effect);
                            return;
                            
                    }
                }
            }
        }

        // Begin effect and push it into list
        Effect.OnBeginEffect();
        AddEffect(Effect);
    }

    private void AddEffect(EHEffect Effect)
    {
        r_ActiveEffects.Add(Effect);
        r_OnEffectAdded?.Invoke(Effect.EffectType);
    }

    /// <summary>
    /// Ends and despawns every effect but raises no removed events.
    /// </summary>
    public void RemoveAllEffects()
    {
        foreach(EHEffect Effect in r_ActiveEffects)
        {
            Effect.OnEndEffect();
            EHGameInstance.Instance.SpawnPoolManager.DespawnEffect(Effect);
        }
        r_ActiveEffects.Clear();
    }

    /// <summary>
    /// The removed event still fires even when the effect was not in the list, unless
    /// IgnoreRemovedEvent is true.
    /// </summary>
    public void RemoveEffect(EHEffect Effect, bool IgnoreRemovedEvent = false)
    {
        if (r_ActiveEffects.Contains(Effect))
        {
            Effect.OnEndEffect();
            r_ActiveEffects.Remove(Effect);
            EHGameInstance.Instance.SpawnPoolManager.DespawnEffect(Effect);
        }

        if (!IgnoreRemovedEvent)
        {
            r_OnEffectRemoved?.Invoke(Effect.EffectType);
        }
    }

    /// <summary>
    /// Removes only the first effect of that type; later ones stay.
    /// </summary>
    public void RemoveEffectByType(EEffectType EffectType)
    {
        EHEffect RemovedEffect = null;
        foreach (EHEffect Effect in r_ActiveEffects)
        {
            if (Effect.EffectType == EffectType)
            {
                RemovedEffect = Effect;
                break;
            }
        }
        if (RemovedEffect != null)
            RemoveEffect(RemovedEffect);
    }

    public bool ContainsEffectOfType(EEffectType EffectType)
    {
        foreach (EHEffect Effect in r_ActiveEffects)
        {
            if (Effect.EffectType == EffectType)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Backward loop so removing an effect does not skip the next one; a flagged effect is removed
    /// that tick rather than ticked again.
    /// </summary>
    public void Tick()
    {
        for (int i = r_ActiveEffects.Count - 1; i >= 0; --i)
        {
            EHEffect Effect = r_ActiveEffects[i];
            if (Effect.r_ReadyToRemove)
            {
                RemoveEffect(Effect);
            }
            else
            {
                Effect.TickEffect();
            }
        }
    }

    /// <summary>
    /// Exposes this component as a MonoBehaviour for the ITickable interface.
    /// </summary>
    public MonoBehaviour BaseBehaviour => this;

    public EHEffect GetFirstEffectOfType(EEffectType EffectType)
    {
        foreach (EHEffect Effect in r_ActiveEffects)
        {
            if (Effect.EffectType == EffectType)
            {
                return Effect;
            }
        }
        return null;
    }

    public EHStateHolder SaveStateHolder()
    {
        effectManagerStateHolder.OnEffectAdded = r_OnEffectAdded;
        effectManagerStateHolder.OnEffectRemoved = r_OnEffectRemoved;
        // A new list, so later adds and removes do not alter the snapshot; the effect objects
        // themselves are shared.
        effectManagerStateHolder.ActiveEffects = new List<EHEffect>(r_ActiveEffects);
        return effectManagerStateHolder;
    }

    public void LoadStateHolder(EHStateHolder ReloadState)
    {
        effectManagerStateHolder = ReloadState as EffectManagerStateHolder;
        r_OnEffectAdded = effectManagerStateHolder.OnEffectAdded;
        r_OnEffectRemoved = effectManagerStateHolder.OnEffectRemoved;
        // The saved list becomes the live list itself rather than a copy.
        r_ActiveEffects = effectManagerStateHolder.ActiveEffects;
    }
}
