using UnityEngine;
using VeldeTra.ProjectHolo;

public class EHCharacterDamageableComponent : EHDamageableComponent
{
	/// <summary>
	/// Raised at the start of TakeDamage, after the overhead-invulnerability check but before
	/// blocking and counter-hit changes, so listeners see the incoming HitData.
	/// </summary>
	public UnityEngine.Events.UnityAction<FHitData> OnCharacterHitEarly;
	/// <summary>
	/// Raised at the end of TakeDamage with the final HitData (chip, counter and combo-break
	/// changes applied). It is also copied into and restored from the state holder.
	/// </summary>
	public UnityEngine.Events.UnityAction<FHitData> r_OnCharacterWasHit;

    public UnityEngine.Events.UnityAction OnTrainingHealthReset;

    /// <summary>
    /// Blocking is only evaluated in TakeDamage while this is true; otherwise every hit that is not
    /// ignored lands.
    /// </summary>
    [HideInInspector] public bool AnimCanBlock;
	/// <summary>
	/// While true, overhead attacks are ignored entirely: no damage, effects or events.
	/// </summary>
	[HideInInspector] public bool AnimOverheadInvulnerable;
	protected EHPlayableCharacter CachedCharacter;
	private EHCharacterInputComponent InputComponent;

	protected CharacterDamageableStateHolder characterDamageStateHolder;

	protected class CharacterDamageableStateHolder : DamageableStateHolder
	{
		public UnityEngine.Events.UnityAction<FHitData> OnCharacterWasHit;
	}

	/// <summary>
	/// Max health comes from the character data table only when an associated actor exists. The
	/// cached holder is the base holder cast to the subtype that InitializeDamageableState creates.
	/// </summary>
	protected override void Awake() 
	{
        base.Awake();
        InputComponent = GetComponent<EHCharacterInputComponent>();
        CachedCharacter = (EHPlayableCharacter)AssociatedActor;
		if (CachedCharacter != null) 
		{
			EHCharacterStats characterStats = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(CachedCharacter.GetCharacterId()).CharacterStats;
			MaxHealth = characterStats.MaxHealth;
			r_Health = MaxHealth;
		} 
		characterDamageStateHolder = damageStateHolder as CharacterDamageableStateHolder;
	}

	public MonoBehaviour BaseBehaviour
	{
		get { return this; }
	}

	/// <summary>
	/// Returns true when the hit was blocked. WasHitIgnored is true only for the
	/// overhead-invulnerable case.
	/// </summary>
	public override bool TakeDamage(EHAttackComponent AttackSource, ref FHitData HitData, out bool WasHitIgnored)
	{
		if (AnimOverheadInvulnerable && HitData.AttackHeight == EAttackHeight.Overhead)
		{
			WasHitIgnored = true;
			return false;
		}
		WasHitIgnored = false;

		OnCharacterHitEarly?.Invoke(HitData);
		// True when the attacker is left of this character, meaning its X is smaller.
		bool isFacingLeft = AttackSource.GetActorOwner().r_Position.X - GetActorPosition().X < 0;
		bool blockedAttack = false;


		EHLocalGameMode gameMode = EHGameInstance.Instance.GameMode as EHLocalGameMode;
        FGlobalGameData GlobalGameData = EHGameInstance.Instance.GlobalGameData;
		if (AnimCanBlock)
		{
			EHHitstunEffect blockEffect = null;
			if (CachedCharacter.EffectManagerComponent.ContainsEffectOfType(EEffectType.HitStun))
			{
				blockEffect = (EHHitstunEffect)CachedCharacter.EffectManagerComponent.GetFirstEffectOfType(EEffectType.HitStun);
			}

			FVector2Int inputDirection = InputComponent.GetInputDirection();
			// A hit is blocked if an existing hitstun effect was itself a block, or if input
			// points away from the attacker. Example: attacker on the left, so the factor is -1;
			// holding right (X = 1) gives -1 < 0, which is a block.
			blockedAttack = (blockEffect && blockEffect.r_WasBlocked) || ((isFacingLeft ? -1 : 1) * inputDirection.X < 0);
			// Height rules apply only on the ground. Lows need down held (Y < 0) and overheads
			// need down not held. Airborne blocks ignore attack height.
			if (blockedAttack && !CachedCharacter.MovementComponent.r_IsInAir)
			{
				if (HitData.AttackHeight == EAttackHeight.Low)
				{
					blockedAttack = inputDirection.Y < 0;
				}
				else if (HitData.AttackHeight == EAttackHeight.Overhead)
				{
					blockedAttack = inputDirection.Y >= 0;
				}
			}
        }

        bool WasCounterHit = false;
        // Being hit while attacking is a counter hit. Example: Damage 100 with scale 1.5 gives
        // 150, truncated to int, plus extra hitstun and freeze frames.
        if (CachedCharacter.IsAttacking)
        {
            HitData.Damage = (int)(HitData.Damage * GlobalGameData.CounterHitDamageScale);
            HitData.HitStunFrames += GlobalGameData.CounterHitFrameAdd;
            HitData.HitFreezeFrames += GlobalGameData.CounterFreezeFrames;
            WasCounterHit = true;
        }

		EHHitFreezeEffect FreezeEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHHitFreezeEffect>(gameMode.DefaultHitFreezEffect);
		FreezeEffect.SetDurationFrames(HitData.HitFreezeFrames);
		// Blocked hits freeze without the shake.
		FreezeEffect.r_ShakeCharacter = !blockedAttack;
		if (!blockedAttack)
		{
			base.TakeDamage(AttackSource, ref HitData, out WasHitIgnored);
		}
		else
		{
			//Chip Damage
			//Check if Killing blow
			if (r_Health > 0)
			{
				// Chip damage is 5% truncated, so 100 gives 5 and 19 gives 0. If the chip would
				// reach zero health it becomes r_Health - 1, so blocking never kills.
				int Chip = (int)(HitData.Damage * .05f);
				if ((r_Health - Chip) <= 0)
				{
					Chip = r_Health - 1;
				}
				HitData.Damage = Chip;
				base.TakeDamage(AttackSource, ref HitData, out WasHitIgnored);
			}
		}
		
		EHPlayerState characterState = CachedCharacter.CharacterController.PlayerState;
		// Uses HitData.Damage after scaling, so on a block this is the chip amount.
		characterState.IncrementMeter(HitData.Damage, blockedAttack ? EMeterType.DamageTakenBlock : EMeterType.DamageTakenHit);

		if (AttackSource.GetActorOwner() != null)
        {
			EHPlayableCharacter AttackingCharacter = AttackSource.GetActorOwner() as EHPlayableCharacter;
			if (AttackingCharacter != null)
            {
				AttackingCharacter.CharacterController.PlayerState.IncrementMeter(HitData.Damage, blockedAttack ? EMeterType.DamageGivenBlock : EMeterType.DamageGivenHit);
				if (WasCounterHit)
				{
					AttackingCharacter.CharacterController.PlayerState.OnEventNotice?.Invoke(EEventNoticeType.Counter);
				}
				// The combo-break penalty shortens hitstun before effectDuration is computed
				// below. It therefore shortens both the hitstun and knockback effects, but not the
				// freeze effect already set.
				HitData.HitStunFrames -= AttackingCharacter.CharacterController.PlayerState.GetComboBreakPenalty();

				// Turns this character to face opposite the attacker's facing, that is, toward it.
				CachedCharacter.MovementComponent.SetIsFacingLeft(!AttackingCharacter.MovementComponent.r_IsFacingLeft, true);
			}
		}

		if (blockedAttack)
        {
            AssociatedActor.OnPlayAudioById("HitBlock");
        }
        else if (HitData.HitAudioOverride != null)
        {
            AssociatedActor.OnPlayAudio(HitData.HitAudioOverride); 
        }
        else
        {
            AssociatedActor.OnPlayAudioById("HitConfirm");
        }

        CharacterAnimator.SetDrawOrder(EDrawOrder.BottomCharacter);
		// A single duration drives both the hitstun effect and the knockback effect.
		int effectDuration = blockedAttack ? HitData.ShieldStunFrames : HitData.HitStunFrames;

		characterState.IncrementBurst(HitData.Damage * (blockedAttack ? GlobalGameData.BurstDamageScaleBlock : GlobalGameData.BurstDamageScaleHit));

		// Only the sign of the attack direction is used. The knockback X magnitude comes from
		// HitData.
		float KnockbackDirection = Mathf.Sign(AttackSource.GetAssociatedActor().GetActorAttackDirection());
		EHHitstunEffect HitEffect = null;

		if (HitData.AttackType != EAttackType.NoHitstun)
		{
			HitEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHHitstunEffect>(gameMode.DefaultHitstunEffect);
			HitEffect.SetDurationFrames(effectDuration);
			HitEffect.r_HitData = HitData;
			HitEffect.r_HitStunType = blockedAttack ? EHitStunType.ShieldStun : EHitStunType.HitStun;
			HitEffect.r_WasBlocked = blockedAttack;
			HitEffect.r_Instigator = AttackSource.GetAssociatedActor();
		}
		EHKnockbackEffect KnockbackEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHKnockbackEffect>(gameMode.DefaultKnockbackEffect);
		// Airborne targets use InAirKnockback and grounded ones use Knockback. Blocking overrides
		// both with BlockedKnockback.
		Vector2 KnockBackVelocity = CachedCharacter.MovementComponent.r_IsInAir ? HitData.InAirKnockback : HitData.Knockback;
		if (blockedAttack)
		{
			KnockBackVelocity = HitData.BlockedKnockback;
		}
		KnockbackEffect.r_KnockbackVelocity = new FVector2(KnockbackDirection * KnockBackVelocity.x, KnockBackVelocity.y);
		KnockbackEffect.SetDurationFrames(effectDuration);
		KnockbackEffect.KnockbackInstigator = AttackSource.GetAssociatedActor();

		if (HitData.CameraShakeOverride)
		{
			gameMode.MainGameCamera.StartCameraShake(HitData.CameraShakeOverride);
		}
		// Effects are applied in this order: knockback, freeze, then hitstun when the attack type
		// spawns one.
		CachedCharacter.EffectManagerComponent.ApplyEffect(KnockbackEffect);
		CachedCharacter.EffectManagerComponent.ApplyEffect(FreezeEffect);
		if (HitEffect)
		{
			CachedCharacter.EffectManagerComponent.ApplyEffect(HitEffect);
		}
		r_OnCharacterWasHit?.Invoke(HitData);

        return blockedAttack;
	}

    /// <summary>
    /// Listeners are notified before health is restored, so they still see the old r_Health.
    /// </summary>
    public void ResetHealthTraining()
    {
        OnTrainingHealthReset?.Invoke();
        r_Health = MaxHealth;
    }

    //----------------------------------------------
    //Save Data

    protected override DamageableStateHolder InitializeDamageableState()
	{
		// Supplies the derived holder type that the casts in Awake and LoadStateHolder rely on.
		return new CharacterDamageableStateHolder();
	}

	public override EHStateHolder SaveStateHolder()
	{
		base.SaveStateHolder();
		// Stores the current hit delegate so that loading a saved state restores the same
		// subscribers.
		characterDamageStateHolder.OnCharacterWasHit = r_OnCharacterWasHit;
		return characterDamageStateHolder;
	}

	public override void LoadStateHolder(EHStateHolder ReloadedState)
	{
		base.LoadStateHolder(ReloadedState);
		// Cast again because the base load may have replaced damageStateHolder.
		characterDamageStateHolder = damageStateHolder as CharacterDamageableStateHolder;
		r_OnCharacterWasHit = characterDamageStateHolder.OnCharacterWasHit;
	}

	/// <summary>
	/// TakeDamage sets only HitStun or ShieldStun on the hitstun effect.
	/// </summary>
	public enum EHitStunType
	{
		None,
		HitStun,
		ShieldStun,
		Grab,
		Knockdown
	}
}
