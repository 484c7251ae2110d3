/*
 * Holds an actor's health, subtracts incoming damage from it, and reports changes through a
 * health-updated event and a death event. Health and both event delegates live in a state holder.
 * SaveStateHolder copies the current delegates into that holder and returns the same instance, and
 * LoadStateHolder swaps a holder back in, restoring health and subscribers together. SetHealth
 * keeps the animator's IsDead flag in step with health.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(EHHitboxComponent))]
public class EHDamageableComponent : EHActorComponent, ISerializable
{
    /// <summary>
    /// Everything this component needs restored on reload lives in this holder.
    /// </summary>
    [System.Serializable]
    protected class DamageableStateHolder : EHStateHolder
    {
        public int CurrentHealth;
        public UnityAction<EHAttackComponent> OnDeadEvent;
        public UnityAction<FHitData> OnHealthUpdatedEvent;
    }

    [SerializeField]
    protected int MaxHealth = 100;

    /// <summary>
    /// Live delegates used for invoking; they are copied into and out of the holder only on save
    /// and load.
    /// </summary>
    public UnityAction<EHAttackComponent> r_OnDeadEvent;
    public UnityAction<FHitData> r_OnHealthUpdatedEvent;

    protected DamageableStateHolder damageStateHolder;

    protected EHStateMachine CharacterAnimator;
    public int GetMaxHealth() { return MaxHealth; }

    public int r_Health 
    {
        get
        {
            return damageStateHolder.CurrentHealth;
        }
        protected set
        {
            damageStateHolder.CurrentHealth = value;
        }
    }

    protected EHPhysics2D CachedPhysics { get; private set; }

    private static readonly int Anim_IsDead = Animator.StringToHash("IsDead");

    protected override void Awake()
    {
        base.Awake();
        // Must run before health is assigned, because r_Health writes into this holder.
        damageStateHolder = InitializeDamageableState() ;
        r_Health = MaxHealth;
        CharacterAnimator = GetComponent<EHStateMachine>();
        CachedPhysics = GetComponent<EHPhysics2D>();
    }

    public virtual EHStateHolder SaveStateHolder()
    {
        damageStateHolder.OnDeadEvent = r_OnDeadEvent;
        damageStateHolder.OnHealthUpdatedEvent = r_OnHealthUpdatedEvent;
        return damageStateHolder;
    }

    public virtual void LoadStateHolder(EHStateHolder ReloadedState)
    {
        // A hard cast, so passing a holder of another type throws InvalidCastException.
        damageStateHolder = (DamageableStateHolder)ReloadedState;
        r_OnDeadEvent = damageStateHolder.OnDeadEvent;
        r_OnHealthUpdatedEvent = damageStateHolder.OnHealthUpdatedEvent;
    }

    /// <summary>
    /// Subtracts HitData.Damage and never ignores the hit here. For example, health 20 and damage
    /// 30 gives -10, which is then clamped to 0 and raises the death event with the attacker.
    /// </summary>
    public virtual bool TakeDamage(EHAttackComponent AttackSource, ref FHitData HitData, out bool WasHitIgnored)
    {
        WasHitIgnored = false;
        
        SetHealth(r_Health - HitData.Damage);

        // Invoked before the clamp below, with the unmodified hit data.
        r_OnHealthUpdatedEvent?.Invoke(HitData);

        if (r_Health <= 0)
        {
            SetHealth(0);
            r_OnDeadEvent?.Invoke(AttackSource);
        }

        // Returns false on every path.
        return false;
    }

    protected void SetHealth(int Health)
    {
        r_Health = Health;
        // The null-conditional call lets actors without an EHStateMachine still take damage.
        CharacterAnimator?.SetBool(Anim_IsDead, r_Health <= 0);
    }

    protected virtual DamageableStateHolder InitializeDamageableState()
    {
        return new DamageableStateHolder();
    }

    public void ResetDamageComponent()
    {
        SetHealth(MaxHealth);
        // A default FHitData is sent only so listeners refresh their health display.
        r_OnHealthUpdatedEvent?.Invoke(new FHitData());
    }
}
