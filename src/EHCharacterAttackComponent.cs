/*
 * Specializes the attack component for playable characters. Before a normal attack, OnAttack
 * checks whether the current hit data is a grab. A grab on a grounded opponent who isn't in
 * hitstun snaps them to the grab pivot and applies a grab hitstun instead of damage. Non-grab hits
 * go through the base attack and then put this character's draw order on top. OnStartPushBlock
 * pushes the opponent away with a knockback effect in the facing direction.
 */
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.Core;
using UnityEngine;
using UnityEngine.Events;

public class EHCharacterAttackComponent : EHAttackComponent
{
    #region Constants
    private static readonly int AnimHitConfirm = Animator.StringToHash("HitConfirm");
    private static readonly int Anim_GrabId = Animator.StringToHash("GrabId");
    #endregion

    [Header("Grabbing")]
    [Tooltip("The pivot point where we will hold grabbed opponents")]
    [SerializeField] private Transform GrabPivot;
    
    protected EHPlayableCharacter CachedCharacter;

    [SerializeField]
    private EHKnockbackEffect PushBlockKnockback;

    protected override void Awake()
    {
        base.Awake();
        // AssociatedActor must be an EHPlayableCharacter, or this cast throws.
        CachedCharacter = (EHPlayableCharacter)AssociatedActor;
    }

    protected override bool OnAttack(EHHitbox OurHitbox, EHHitbox OtherHurtbox)
    {
        GetHitDataFromCurrentAnimation(out var HitData);

        // When VerifyGrab returns true, the attack is consumed here and the grab outcome becomes
        // the result.
        if (VerifyGrab(HitData, OtherHurtbox, out bool WasGrabbed)) return WasGrabbed;

        var willKill = base.OnAttack(OurHitbox, OtherHurtbox);
        CharacterAnimator.SetDrawOrder(EDrawOrder.TopCharacter);
        return willKill;
    }

    /// <summary>
    /// Returns false only for non-grab attacks. Every grab returns true, with WasGrabbed true only
    /// when the opponent is a playable character on the ground and not in hitstun.
    /// </summary>
    private bool VerifyGrab(FHitData HitData, EHHitbox OtherHurtbox, out bool WasGrabbed)
    {
        WasGrabbed = false;
        if(HitData.AttackType != EAttackType.Grab) return false;
        //It's a grab but we don't need to check if our opponent can be grabbed
        //If they are not a playable character
        if(OtherHurtbox.CachedHitboxComponent.GetAssociatedActor() is EHPlayableCharacter OpponentCharacter)
        {
            if (OpponentCharacter.EffectManagerComponent.ContainsEffectOfType(EEffectType.HitStun))
            {
                WasGrabbed = false;
                return true;
            }

            if (!OpponentCharacter.MovementComponent.r_IsInAir)
            {
                var direction = CachedCharacter.CharacterController.GetHorizontalAxis();
                // Holding a direction while not against a wall turns us to face it and the
                // opponent to face us. For example, an axis of -1 faces us left and the opponent
                // right.
                if (direction != 0 && CachedCharacter.BoxCollider2D.r_WallCollisionState == VeldeTra.ProjectHolo.Physics.EWallCollision.None)
                {
                        CachedCharacter.MovementComponent.SetIsFacingLeft(direction < 0, true);
                        OpponentCharacter.MovementComponent.SetIsFacingLeft(!CachedCharacter.MovementComponent.r_IsFacingLeft, true);
                }
                OpponentCharacter.ActorStateMachine.SetInteger(Anim_GrabId, (byte) CachedCharacter.GetCharacterType());
                CachedCharacter.ActorStateMachine.SetTrigger(AnimHitConfirm,5);
                CachedCharacter.ActorPhysics.r_Velocity = FVector2.Zero;
                OpponentCharacter.ActorPhysics.r_Velocity = FVector2.Zero;
                WasGrabbed = true;
                // Both velocities are zeroed, and the opponent is moved straight to the pivot
                // without a sweep.
                OpponentCharacter.SetLocationIgnoreSweep(GrabPivot.position);
                
                var gameMode = GetGameMode<EHLocalGameMode>();
                var hitstun = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(gameMode.DefaultHitstunEffect);
                hitstun.r_HitData = HitData;
                hitstun.r_WasBlocked = false;
                hitstun.r_HitStunType = EHCharacterDamageableComponent.EHitStunType.Grab;
                // Both sides lose any knockback before the grab hitstun is applied to the
                // opponent.
                OpponentCharacter.EffectManagerComponent.RemoveEffectByType(EEffectType.Knockback);
                CachedCharacter.EffectManagerComponent.RemoveEffectByType(EEffectType.Knockback);
                OpponentCharacter.EffectManagerComponent.ApplyEffect(hitstun);
            }
        }
        return true;
    }

    public void OnStartPushBlock()
    {
        if (PushBlockKnockback == null)
        {
            Debug.LogWarning("PushBlock has not been setup for our CharacterAttackComponent");
            return;
        }

        // Direction comes from the sign of the local X scale. Mathf.Sign returns 1 for 0, so a
        // zero X scale counts as positive.
        var direction = Mathf.Sign(GetActorLocalScale().X);
        
        var gameMode = GetGameMode<EHLocalGameMode>();
        var knockback = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(PushBlockKnockback);
        // Only the X velocity is flipped: a prefab velocity of (4, 1) on an actor with negative X
        // scale becomes (-4, 1).
        knockback.r_KnockbackVelocity = new Vector2(knockback.r_KnockbackVelocity.X * direction,knockback.r_KnockbackVelocity.Y);
        GetOpponentCharacter().EffectManagerComponent.ApplyEffect(knockback);
        
        // The push-block FX spawn at our position, mirrored when the direction is negative.
        AssociatedActor.SpawnActor(EHGameInstance.Instance.VisualFX, GetActorPosition())?.StartHitFX(EHitFXType.PushBlock, direction < 0);
    }

    #region EHAttackComponent

    public override bool ApplyDamageToOpponent(EHDamageableComponent DamageComponent, ref FHitData CharacterHitData, out bool WasHitIgnored)
    {
        
        //Do some combo damage calculation here
        var damageScale = CachedCharacter.CharacterController.PlayerState.GetComboHitScale();
        CharacterHitData.Damage = (int)(damageScale * CharacterHitData.Damage);
        var willDie = base.ApplyDamageToOpponent(DamageComponent, ref CharacterHitData, out WasHitIgnored);
        // The HitConfirm trigger is set with a frame count five past the hit freeze, so 10 freeze
        // frames give 15.
        CharacterAnimator.SetTrigger(AnimHitConfirm, CharacterHitData.HitFreezeFrames + 5);

        return willDie;
    }

    #endregion


    private EHPlayableCharacter GetOpponentCharacter()
    {
        return CachedCharacter.CachedOpponent;
    }
}
