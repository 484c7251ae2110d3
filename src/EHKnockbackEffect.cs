/*
 * A ground knockback effect. When it begins, it sets the target's velocity to the stored knockback
 * velocity and sets AnimIgnoreMovementUpdate. Each tick it then pins the horizontal speed to the
 * knockback X. The effect ends early once the target is airborne or moving up. In one case the
 * opponent gets an opposite knockback of the same length and this effect is flagged for removal.
 * That happens when the push goes in the direction of the target's wall collision state, and the
 * instigator is the opponent, grounded, not rising and not in a grab state. On end, the velocity
 * resets to the asset value, so later uses start from the configured value.
 */
using UnityEngine;
using VeldeTra.ProjectHolo;

[CreateAssetMenu(fileName = "KnockbackEffect", menuName = "GameplayEffects/StandardEffects/Knockback", order = 1)]
public class EHKnockbackEffect : EHEffect
{
    [SerializeField] 
    private FVector2 KnockbackVelocity;

    #region StateHolder

    private class KnockbackEffectStateHolder : EffectStateHolder
    {
        public EHActor KnockbackInstigator;
        public FVector2 KnockbackVelocity;
        public EHPlayableCharacter TargetCharacter;
    }
    
    public EHActor KnockbackInstigator
    {
        get => knockbackStateHolder.KnockbackInstigator;
        set => knockbackStateHolder.KnockbackInstigator = value;
    }

    public FVector2 r_KnockbackVelocity
    {
        get => knockbackStateHolder.KnockbackVelocity;
        set => knockbackStateHolder.KnockbackVelocity = value;
    }
    
    private EHPlayableCharacter TargetCharacterForKnockback
    {
        get => knockbackStateHolder.TargetCharacter;
        set => knockbackStateHolder.TargetCharacter = value;
    }
    
    protected override EffectStateHolder CreateNewEffectSaveState()
    {
        return new KnockbackEffectStateHolder();
    }
    
    private KnockbackEffectStateHolder knockbackStateHolder;
    #endregion
    
    protected override void Awake()
    {
        base.Awake();
        knockbackStateHolder = EffectSaveState as KnockbackEffectStateHolder;
        // This seeds the runtime velocity from the serialized asset value. Callers may override it
        // before the effect begins, as ApplyKnockbackEffectToOpponent does.
        r_KnockbackVelocity = KnockbackVelocity;
    }

    public override void InitializeEffect(EHEffectManagerComponent EffectManagerComponent)
    {
        base.InitializeEffect(EffectManagerComponent);
        EffectType = EEffectType.Knockback;
        DurationType = EEffectDuration.Duration;
    }

    public override void OnBeginEffect()
    {
        base.OnBeginEffect();
        var EffectAssociatedActor = (EHPlayableCharacter)r_EffectManagerComponent.GetAssociatedActor();
        TargetCharacterForKnockback = EffectAssociatedActor;
        
        var OpponentController = EffectAssociatedActor.CharacterController.GetOpponentController();
        var OpponentCharacter = OpponentController.PossessedCharacter;

        // The wall collision state is cast to int. The product exceeds 0.001 only when that state
        // is nonzero and has the same sign as knockback X. For example, X=5 with state 1 gives 5
        // and passes, while X=5 with state -1 gives -5 and fails.
        if (r_KnockbackVelocity.X * (int)EffectAssociatedActor.BoxCollider2D.r_WallCollisionState > 0.001f && KnockbackInstigator == OpponentCharacter)
        {
            // Only an opponent that is grounded and not rising is pushed back.
            if (!OpponentCharacter.MovementComponent.r_IsInAir && (OpponentCharacter.ActorPhysics.r_Velocity.Y < 0.001f))
            {
                var OpponentAnimStateId = OpponentCharacter.ActorStateMachine.GetCurrentAnimationId();
                // An opponent currently in a grab state receives no pushback.
                if (!OpponentCharacter.ActorStateMachine.GetStateById(OpponentAnimStateId).IsGrabState)
                {
                    ApplyKnockbackEffectToOpponent(OpponentCharacter.EffectManagerComponent);
                }
            }
        }
        
        // This still runs after the opponent has been pushed back, because that call only sets
        // r_ReadyToRemove on this effect.
        TargetCharacterForKnockback.ActorPhysics.r_Velocity = r_KnockbackVelocity;
        // This stays true for the whole effect and is cleared in OnEndEffect.
        TargetCharacterForKnockback.MovementComponent.AnimIgnoreMovementUpdate = true;
    }

    public override void OnEndEffect()
    {
        base.OnEndEffect();
        TargetCharacterForKnockback.MovementComponent.AnimIgnoreMovementUpdate = false;
        r_KnockbackVelocity = KnockbackVelocity;
    }

    public override void TickEffect()
    {
        base.TickEffect();

        // Leaving the ground, or any upward speed, ends the knockback.
        if (TargetCharacterForKnockback.MovementComponent.r_IsInAir || TargetCharacterForKnockback.ActorPhysics.r_Velocity.Y > 0)
        {
            r_ReadyToRemove = true;
            return;
        }

        var CachedVelocity = TargetCharacterForKnockback.ActorPhysics.r_Velocity;
        // Only X is forced, and Y keeps whatever the physics produced.
        CachedVelocity.X = r_KnockbackVelocity.X;

        TargetCharacterForKnockback.ActorPhysics.r_Velocity = CachedVelocity;
    }

    private void ApplyKnockbackEffectToOpponent(EHEffectManagerComponent OpponentEffectManager)
    {
        var CurGameMode = GetLocalGameMode(); 
        // This spawns a fresh instance of the game mode's default knockback asset, which is
        // configured below before it is applied.
        var CorneredEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHKnockbackEffect>(CurGameMode.DefaultKnockbackEffect);

        CorneredEffect.KnockbackInstigator = KnockbackInstigator;
        
        // Only the horizontal part is mirrored and Y is dropped. For example, (4, 2) gives the
        // opponent (-4, 0), lasting the same DurationFrames.
        var OppositeKnockback = -r_KnockbackVelocity.X;
        CorneredEffect.r_KnockbackVelocity = new FVector2(OppositeKnockback, 0f);
        CorneredEffect.DurationFrames = DurationFrames;
        
        OpponentEffectManager.ApplyEffect(CorneredEffect);
        r_ReadyToRemove = true;
    }
    
    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);
        knockbackStateHolder = ReloadState as KnockbackEffectStateHolder;
    }
}
