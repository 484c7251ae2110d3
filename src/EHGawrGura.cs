/*
 * Gura's special moves, driven by animation events: trident charge timing, the trident hold, the
 * dodge roll and its EX form, and the meter-spending super. Each move spawns a pooled effect and
 * hands it to EffectManagerComponent or changes movement directly. The frame where the trident
 * charge began is kept in the actor state holder so it is saved and reloaded with the rest of the
 * actor.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;

public class EHGawrGura : EHPlayableCharacter
{
    [SerializeField]
    private float MaxDodgeRollSpeed = 10.0f;

    [SerializeField]
    private EHTridentHoldEffect GuraTridentHoldEffect;

    [SerializeField]
    private EHSuperAttackEffect GreatSakamataStrikeEffect;

    public EHGuraTrident GuraTrident { get; set; }

    /// <summary>
    /// Extends the base holder so the trident charge frame is saved and reloaded with the actor.
    /// </summary>
    private class GuraStateHolder : PlayableCharacterStateHolder
    {
        public int TridentChargeStartFrame;
    }
    private GuraStateHolder guraStateHolder;

    public int TridentChargeStartFrame
    {
        get
        {
            return guraStateHolder.TridentChargeStartFrame;
        }
        private set
        {
            guraStateHolder.TridentChargeStartFrame = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        SpriteComponent.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        // `as` yields null unless InitializeActorStateHolder supplied a GuraStateHolder, which the
        // override below does.
        guraStateHolder = actorStateHolder as GuraStateHolder;
    }

    protected override SceneComponentState InitializeActorStateHolder()
    {
        return new GuraStateHolder();
    }

    #region Animation Events

    public void OnBeginTridentCharge()
    {
        TridentChargeStartFrame = this.GetGameState<EHGameState>().r_CurrentFrame;
    }

    /// <summary>
    /// Dash is removed before the hold effect is applied, so the two are never both active.
    /// </summary>
    public void OnTridentAttackStart()
    {
        // Remove Dash Effect (Forces us to cancel dash if we have one)
        EffectManagerComponent.RemoveEffectByType(EEffectType.Dash);

        // Creates Trident Hold Effect
        EHTridentHoldEffect holdEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(GuraTridentHoldEffect);
        EffectManagerComponent.ApplyEffect(holdEffect);
    }

    /// <summary>
    /// Velocity X is MaxDodgeRollSpeed signed by facing, for example -10 when the X scale is
    /// negative; vertical velocity is kept.
    /// </summary>
    public void OnBeginDodgeRoll()
    {
        // Set custom max speed
        MovementComponent.SetMaxCustomSpeed(MaxDodgeRollSpeed);

        // Apply to Velocity
        ActorPhysics.r_Velocity = new FVector2(Mathf.Sign(GetScale().X) * MaxDodgeRollSpeed, ActorPhysics.r_Velocity.Y);

        // Lastly, remove all existing knockback velocity
        EffectManagerComponent.RemoveEffectByType(EEffectType.Knockback);
    }

    /// <summary>
    /// OnBeginEXMove(1) runs first, then the ordinary roll.
    /// </summary>
    public void OnBeginDodgeRollEX()
    {
        OnBeginEXMove(1);
        OnBeginDodgeRoll();
    }

    public void OnEndDodgeRoll()
    {
        // Clears both axes, so any vertical velocity is also stopped.
        ActorPhysics.r_Velocity = FVector2.Zero;
    }

    public void OnGreatSakamataStrike()
    {
        EHPlayerState PlayerState = CharacterController.PlayerState;
        // When PlayerState evaluates false the meter check is skipped and the super still applies;
        // when AttemptUseMeter(2) returns false nothing spawns.
        if (PlayerState && !PlayerState.AttemptUseMeter(2))
        {
            Debug.LogWarning("Not Enough Meter to consume. How did I get here?");
            return;
        }
        // Creates Super Attack Effect
        EHSuperAttackEffect SuperEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(GreatSakamataStrikeEffect);
        EffectManagerComponent.ApplyEffect(SuperEffect);
    }

    #endregion

    public override void LoadStateHolder(EHStateHolder ReloadedState)
    {
        base.LoadStateHolder(ReloadedState);
        // Re-points the cached typed holder so TridentChargeStartFrame reads the reloaded state.
        guraStateHolder = ReloadedState as GuraStateHolder;
    }
}
