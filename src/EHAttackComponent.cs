/*
 * Turns hitbox overlaps into attacks. Awake subscribes to the actor's hitbox component, and
 * overlaps with a hitbox of another owner go to OnAttack. OnAttack looks up hit data for the
 * current animation and applies damage; unless the hit was ignored, it adds hit freeze, spawns hit
 * FX and raises r_OnAttackEvent. Subclasses override OnAttack and ApplyDamageToOpponent, and the
 * event delegate is saved and restored through AttackStateHolder.
 */
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

[RequireComponent(typeof(EHHitboxComponent))]
public class EHAttackComponent : EHActorComponent, ISerializable
{
    public UnityAction r_OnAttackEvent;

    protected class AttackStateHolder : EHStateHolder
    {
        public UnityAction OnAttackEvent;
    }

    [SerializeField] protected EHHitFX DefaultHitFX;
    
    [SerializeField]
    [Tooltip("Our default hit data if there is no animation attached to our attack")]
    protected FHitData DefaultHitData;

    protected EHStateMachine CharacterAnimator;

    public EHCharacterAttackTable CachedAttackTable { get; protected set; }
    protected EHHitboxComponent CachedHitboxComponent;

    protected AttackStateHolder attackStateHolder;


    protected override void Awake()
    {
        base.Awake();

        CachedHitboxComponent = AssociatedActor.HitboxComponent;
        CachedHitboxComponent.OnHitboxEntered += OnHitboxEntered;

        CharacterAnimator = GetComponent<EHStateMachine>();
        attackStateHolder = new AttackStateHolder();
    }

    protected void GetHitDataFromCurrentAnimation(out FHitData outHitData)
    {
        
        // With no attack table set, every attack uses DefaultHitData. Otherwise the table is
        // queried with the layer-0 short name hash and normalized time of the current animation.
        if(!CachedAttackTable)
        {
            outHitData = DefaultHitData;
            return;
        }

        CharacterAnimator.GetCurrentAnimationStateInfo(out var stateInfo);
        CachedAttackTable.GetHitDataFromAnimationId(stateInfo.shortNameHash, stateInfo.normalizedTime, out outHitData);
    }

    public void SetCharacterAttackTable(EHCharacterAttackTable AttackTable)
    {
        CachedAttackTable = AttackTable;
    }

    private void OnHitboxEntered(EHHitbox Hitbox, EHHitbox OtherHitbox)
    {
        // Overlaps with a hitbox whose owner is our own owner are dropped.
        if (OtherHitbox.CachedHitboxComponent.GetActorOwner() == GetActorOwner()) return;
        
        OnAttack(Hitbox, OtherHitbox);
    }

    /// <summary>
    /// Returns false when the target has no damageable component, when the hit was ignored or when
    /// it is fatal, and true for a landed, non-fatal hit.
    /// </summary>
    protected virtual bool OnAttack(EHHitbox Hitbox, EHHitbox OtherHitbox)
    {
        var HurtBox = OtherHitbox.CachedHitboxComponent;
        if(!HurtBox.DamageableComponent) return false;
        
        GetHitDataFromCurrentAnimation(out var CharacterHitData);

        // The hit data is passed by ref, so any changes ApplyDamageToOpponent makes, such as the
        // scaled damage, are what the later steps see.
        var willDie = ApplyDamageToOpponent(HurtBox.DamageableComponent, ref CharacterHitData, out bool WasHitIgnored);

        //If the opponent was blocking or evading, no need to continue
        if (WasHitIgnored) return false;

        var gameMode = GetGameMode<EHLocalGameMode>();
        //hitfreeze
        if (AssociatedActor.EffectManagerComponent)
        {
            var visualHitFreeze = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(gameMode.DefaultHitFreezEffect);
            visualHitFreeze.SetDurationFrames(CharacterHitData.HitFreezeFrames);
            AssociatedActor.EffectManagerComponent.ApplyEffect(visualHitFreeze);
        }

        //Time to spawn hit particle effect
        var intersectionPoint = Hitbox.GetOverlappingPoint(OtherHitbox);
        var hitFx = CachedAttackTable ? CachedAttackTable.HitConfirmFX : DefaultHitFX;
        // Hit FX come from the attack table when one is set, are placed at the hitbox overlap
        // point, and switch to the fatal variant when the damage call reported a kill.
        // SpawnActor's result is null-checked.
        AssociatedActor.SpawnActor(hitFx, intersectionPoint)?.StartHitFX(willDie ? EHitFXType.FatalStrike : EHitFXType.HitConfirm, false);
        
        r_OnAttackEvent?.Invoke();
        return !willDie;
    }

    public virtual bool ApplyDamageToOpponent(EHDamageableComponent DamageComponent, ref FHitData CharacterHitData, out bool WasHitIgnored)
    {
        WasHitIgnored = false;
 
        //Do some combo damage calculation here
        if (GetActorOwner() is EHPlayableCharacter character )
        { 
            var damageScale = character.CharacterController.PlayerState.GetComboHitScale();
            // The cast truncates: a combo scale of 0.7 on 15 damage gives 10.5, stored as 10.
            CharacterHitData.Damage = (int)(damageScale * CharacterHitData.Damage);
        }
        return DamageComponent.TakeDamage(this, ref CharacterHitData, out WasHitIgnored);
    }

    #region Methods

    public void SetDefaultHitData(FHitData HitData)
    {
        DefaultHitData = HitData;
    }

    #endregion

    #region ISerializable Methods

    /// <summary>
    /// Returns the same holder instance on each call, updated in place with the current delegate.
    /// </summary>
    public EHStateHolder SaveStateHolder()
    {
        attackStateHolder.OnAttackEvent = r_OnAttackEvent;
        return attackStateHolder;
    }

    public void LoadStateHolder(EHStateHolder ReloadState)
    {
        // Expects an AttackStateHolder. Any other holder makes the as cast null, and the next line
        // throws.
        attackStateHolder = ReloadState as AttackStateHolder;
        r_OnAttackEvent = attackStateHolder.OnAttackEvent;
    }

    #endregion
}
