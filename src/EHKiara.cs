/*
 * Kiara's special moves, triggered by animation events. Each event spawns a pooled effect from a
 * serialized prefab and applies it through EffectManagerComponent: parry start, the vertical
 * charge uppercuts, the meter-spending super and the fire breath. It also exposes the parry effect
 * prefab for EHKiaraDamageComponent, and sets a win-pose animator value.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;

public class EHKiara : EHPlayableCharacter
{
    private readonly int Anim_CharacterWinFrame = Animator.StringToHash("WinFrame");

    [SerializeField]
    private EHParryStartEffect ParryStartEffectPrefab;

    [SerializeField]
    private EHParryEffect ParryEffectPrefab;

    [SerializeField]
    private EHSuperAttackEffect KiaraSuperEffect;

    [SerializeField]
    private EHKiaraSuperFireBreath KiaraFireBreath;

    [SerializeField]
    private EHKiaraChargeUppercut KiaraChargeUppercutEffect;

    [SerializeField]
    private EHKiaraChargeUppercut KiaraChargeUppercutMedEffect;

    /// <summary>
    /// Returns the prefab, not an instance; the caller spawns it from the pool.
    /// </summary>
    public EHParryEffect GetParryEffect()
    {
        return ParryEffectPrefab;
    }

    #region Animation Events

    public void OnBeginParryStart()
    {
        // Spawn new effect and apply it
        EHParryStartEffect ParryEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(ParryStartEffectPrefab);

        EffectManagerComponent.ApplyEffect(ParryEffect);
    }

    public void OnBeginVerticalChargeAttack()
    {
        EHKiaraChargeUppercut KiaraUppercut = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(KiaraChargeUppercutEffect);

        EffectManagerComponent.ApplyEffect(KiaraUppercut);
    }

    /// <summary>
    /// The EX form spawns the same medium uppercut as OnBeginVerticalChargeAttackMed.
    /// </summary>
    public void OnBeginVerticalChargeAttackEX()
    {
        OnBeginVerticalChargeAttackMed();
    }

    public void OnBeginVerticalChargeAttackMed()
    {
        EHKiaraChargeUppercut KiaraUppercut = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(KiaraChargeUppercutMedEffect);

        EffectManagerComponent.ApplyEffect(KiaraUppercut);
    }

    /// <summary>
    /// Calls OnBeginEXMove(1) and applies no effect of its own.
    /// </summary>
    public void OnBeginHorizontalChargeAttack()
    {
        OnBeginEXMove(1);
    }

    public void OnKiaraSuperAttack()
    {
        EHPlayerState PlayerState = CharacterController.PlayerState;
        // When PlayerState evaluates false the meter check is skipped and the super still applies;
        // when AttemptUseMeter(2) returns false nothing spawns.
        if (PlayerState && !PlayerState.AttemptUseMeter(2))
        {
            Debug.LogWarning("Not Enough Meter to Consume. How did you get here?");
            return;
        }
        EHSuperAttackEffect KiaraSAEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(KiaraSuperEffect);
        EffectManagerComponent.ApplyEffect(KiaraSAEffect);
    }

    public void OnKiaraBeginSuperFireBreadth()
    {
        EHKiaraSuperFireBreath KiaraFire = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(KiaraFireBreath);
        EffectManagerComponent.ApplyEffect(KiaraFire);

    }

    #endregion

    public override void OnCharacterWin()
    {
        base.OnCharacterWin();

        EHGameState gameState = this.GetGameState<EHGameState>();
        if (gameState)
        {
            // Frame parity picks the value: frame 301 sets 1 and frame 300 sets 0; nothing is set
            // when no game state is found.
            ActorStateMachine.SetInteger(Anim_CharacterWinFrame, gameState.r_CurrentFrame % 2);
        }
    }
}
