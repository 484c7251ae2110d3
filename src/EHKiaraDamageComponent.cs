/*
 * Lets Kiara parry incoming hits while an animation-driven flag is set, and otherwise falls back
 * to normal damage handling. On a parry she takes no damage, plays the parry trigger, and, if the
 * attacker is a playable character, places a pooled parry effect on the attacker's owner.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;

public class EHKiaraDamageComponent : EHCharacterDamageableComponent
{
    // Animator Variables
    private readonly int Anim_ParryTrigger = Animator.StringToHash("Parry");

    /// <summary>
    /// Public and hidden from the Inspector; TakeDamage reads it to decide whether a hit is
    /// parried.
    /// </summary>
    [HideInInspector]
    public bool AnimIsParryActive;
    private EHKiara CachedKiaraActor;

    protected override void Awake()
    {
        base.Awake();
        // A hard cast, so this throws if the associated actor is not an EHKiara.
        CachedKiaraActor = (EHKiara)AssociatedActor;
    }

    public override bool TakeDamage(EHAttackComponent AttackSource, ref FHitData HitData, out bool WasHitIgnored)
    {
        // If Parry is active ignore our incoming hit
        if (AnimIsParryActive)
        {
            AssociatedActor.ActorStateMachine.SetTrigger(Anim_ParryTrigger, -1);
            WasHitIgnored = true;

            // If we were hit by a player, spawn a parry effect
            if (AttackSource.GetAssociatedActor() is EHPlayableCharacter)
            {
                // The prefab comes from EHKiara.GetParryEffect and the instance from the spawn
                // pool.
                EHParryEffect Effect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(CachedKiaraActor.GetParryEffect());

                // Apply ourselves to the actor that attacked us
                AttackSource.GetActorOwner().EffectManagerComponent.ApplyEffect(Effect);
            }

            // Health and both damage events are skipped entirely for a parried hit.
            return false;
        }

        // Otherwise we run base functionality
        return base.TakeDamage(AttackSource, ref HitData, out WasHitIgnored);
    }

    
}
