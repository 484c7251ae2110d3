/*
 * A hitstun effect that drives the owner's animator into its hit reaction and adds to the
 * opponent's combo count on unblocked hits. OnBeginEffect reads the hit type, instigator, hit data
 * and blocked flag, so those r_ properties must be set before the effect begins. It pushes the hit
 * type and flags to the animator and forces an immediate animation frame update. Ticks are skipped
 * while the owner's time scale is zero. OnEndEffect clears the hitstun bool on the animator. Every
 * field lives in the holder, so a rollback restores all of them.
 */
using UnityEngine;

[System.Serializable]
public class EHHitstunEffect : EHEffect
{
    #region StateHolder
    private class HitStunStateHolder : EffectStateHolder
    {
        public EHCharacterDamageableComponent.EHitStunType HitStunType;
        public EHActor Instigator;
        public EHActor AssociatedActor;
        public FHitData HitData;
        public bool WasBlocked;
    }
    
    public EHCharacterDamageableComponent.EHitStunType r_HitStunType
    {
        get => hitStunStateHolder.HitStunType;
        set => hitStunStateHolder.HitStunType = value;
    }
    
    public EHActor r_Instigator
    {
        get => hitStunStateHolder.Instigator;
        set => hitStunStateHolder.Instigator = value;
    }

    public FHitData r_HitData
    {
        get => hitStunStateHolder.HitData;
        set => hitStunStateHolder.HitData = value;
    }

    public bool r_WasBlocked
    {
        get => hitStunStateHolder.WasBlocked;
        set => hitStunStateHolder.WasBlocked = value;
    }
    
    private EHActor r_AssociatedActor
    {
        get => hitStunStateHolder.AssociatedActor;
        set => hitStunStateHolder.AssociatedActor = value;
    }
    
    protected override EffectStateHolder CreateNewEffectSaveState()
    {
        return new HitStunStateHolder();
    }
    
    private HitStunStateHolder hitStunStateHolder;
    #endregion
    
    /// <summary>
    /// The parameter hashes are computed once. The animator controller needs parameters with
    /// exactly these names.
    /// </summary>
    private static readonly int Anim_Hitstun = Animator.StringToHash("HitStun");
    private static readonly int Anim_VerticalVelocity = Animator.StringToHash("VVelocity");
    private static readonly int Anim_WasHit = Animator.StringToHash("WasHit");
    private static readonly int Anim_HitStunType = Animator.StringToHash("HitType");
    
    protected override void Awake()
    {
        base.Awake();
        EffectType = EEffectType.HitStun;
        DurationType = EEffectDuration.Duration;
        hitStunStateHolder = EffectSaveState as HitStunStateHolder;
    }
    
    public override void OnBeginEffect()
    {
        base.OnBeginEffect();
        // The owner is cached in the holder so TickEffect can read its time scale without going
        // through the manager.
        r_AssociatedActor = r_EffectManagerComponent.GetAssociatedActor();
        
        // Without an owner, nothing is animated and nothing is counted.
        if (!r_AssociatedActor)
        {
            return;
        }
               
        if (r_AssociatedActor.ActorStateMachine)
        {
            r_AssociatedActor.ActorStateMachine.SetInteger(Anim_HitStunType, (int)r_HitStunType);
            r_AssociatedActor.ActorStateMachine.SetTrigger(Anim_WasHit);
            r_AssociatedActor.ActorStateMachine.SetBool(Anim_Hitstun, true);

            if (r_AssociatedActor.ActorPhysics != null)
            {
                r_AssociatedActor?.ActorStateMachine.SetFloat(Anim_VerticalVelocity, r_AssociatedActor.ActorPhysics.r_Velocity.Y);
            }

            // This applies the new parameters at once instead of waiting for the next regular
            // animation update.
            r_AssociatedActor.ActorStateMachine.UpdateAnimationFrame();
        }

        // The flag is cleared so the effect starts active whatever value it held before.
        r_ReadyToRemove = false;
        
        // The cast requires the owner to be an EHPlayableCharacter.
        var AssociatedPlayer = (EHPlayableCharacter)r_AssociatedActor;

        // Blocked hits leave the combo count unchanged. An unblocked hit adds its damage and the
        // instigator to the opposing side's combo count.
        if (!r_WasBlocked)
        {
		    var OpponentController = EHGameInstance.Instance.GameState.GetOpponentController(AssociatedPlayer.CharacterController);
            
		    if (OpponentController != null)
		    {
		    	OpponentController.PlayerState.IncrementComboCount(r_HitData.Damage, r_Instigator);
            }
        }
    }

    public override void TickEffect()
    {
        // Frames do not advance while the owner's time scale is 0 or below, for example while a
        // hit freeze has set it to 0.
        if (r_AssociatedActor && r_AssociatedActor.r_ActorTimeScale <= 0) return;
        base.TickEffect();
    }

    public override void OnEndEffect()
    {
        base.OnEndEffect();
        r_EffectManagerComponent.GetAssociatedActor()?.ActorStateMachine?.SetBool(Anim_Hitstun, false);
    }

    public int GetHitstunFramesRemaining()
    {
        // For example, 20 duration frames with 5 passed returns 15.
        return DurationFrames - r_FramesPassed;
    }
    
    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);
        hitStunStateHolder = ReloadState as HitStunStateHolder;
    }
}
