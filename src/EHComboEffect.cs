/*
 * A stackable combo counter that clears its stack whenever the owner's effect manager reports that
 * a HitStun effect was removed. The combo therefore lasts only while the target stays in hitstun.
 */
using UnityEngine;
using UnityEngine.Events;

public class EHComboEffect : EHStackableEffect
{
    public override void InitializeEffect(EHEffectManagerComponent EffectManager)
    {
        base.InitializeEffect(EffectManager);
        EffectType = EEffectType.Combo;
        EffectManager.r_OnEffectRemoved += OnHitstunEffectRemoved;
    }

    public void OnHitstunEffectRemoved(EEffectType EffectType)
    {
        if (EffectType == EEffectType.HitStun)
        {
            ResetStack();        
        }
    }
}
