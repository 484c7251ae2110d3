/*
 * A portal projectile owned by an Ina character. While armed, it spins its sprite each tick. It
 * registers with its owner on spawn, and unregisters on despawn, when it attacks, or when the
 * owner takes an unblocked hit that leaves her in hitstun. Its per-spawn fields live in a state
 * holder that LoadStateHolder can swap, and the properties below read and write through that
 * holder. The destroy and explode paths are animation triggers that disarm the portal; explode
 * also swaps in its own hit data.
 */
using UnityEngine;

public class EHInaPortal : EHBaseProjectile, ITickable 
{
    [SerializeField]
    private FHitData IdleHitData;

    [SerializeField]
    private FHitData ExplodeHitData;

    [SerializeField]
    private float RotationSpeed;

    private readonly int Anim_DestroyPortal = Animator.StringToHash("Destroy");
    private readonly int Anim_ExplodePortal = Animator.StringToHash("Explode");

    /// <summary>
    /// Points at the same object as the base actorStateHolder, and must be re-pointed whenever that
    /// holder is replaced, as Awake and LoadStateHolder do.
    /// </summary>
    private InaPortalStateHolder inaPortalStateHolder;

    private float r_SpriteRotation 
    {
        get => inaPortalStateHolder.SpriteRotation;
        set => inaPortalStateHolder.SpriteRotation = value;
    }

    private bool r_IsArmed
    {
        get => inaPortalStateHolder.IsArmed;
        set => inaPortalStateHolder.IsArmed = value;
    }

    private EHNinomaeIna r_OwningIna
    {
        get => inaPortalStateHolder.OwningIna;
        set => inaPortalStateHolder.OwningIna = value;
    }

    class InaPortalStateHolder : ActorStateHolder
    {
        public float SpriteRotation = 0.0f;
        public bool IsArmed = false;
        public EHNinomaeIna OwningIna = null;
    }

    protected override void Awake()
    {
        base.Awake();

        // Subscribed in Awake rather than OnSpawned, so the handler does not stack across pooled
        // respawns.
        CachedAttackComponent.r_OnAttackEvent += OnPortalAttack;

        inaPortalStateHolder = actorStateHolder as InaPortalStateHolder;
    }

    protected override SceneComponentState InitializeActorStateHolder()
    {
        return new InaPortalStateHolder();
    }

    public void Tick()
    {
        if (!r_IsArmed) {
            return;
        }

        // The rotation accumulates in the state holder and is scaled by ActorDeltaTime; for
        // example, a speed of 90 with a delta of 0.5 adds 45 degrees.
        r_SpriteRotation += RotationSpeed * ActorDeltaTime;
        SpriteComponent.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, r_SpriteRotation);
    }

    public override void OnSpawned()
    {
        base.OnSpawned();

        // These are reset on each spawn because the object comes from a pool and may still carry a
        // rotation or pending triggers from its last use.
        r_IsArmed = true;
        r_SpriteRotation = 0.0f;
        CachedAttackComponent.SetDefaultHitData(IdleHitData);
        ActorStateMachine.ResetTrigger(Anim_DestroyPortal);
        ActorStateMachine.ResetTrigger(Anim_ExplodePortal);

        // Only an Ina owner gets the portal registered and the hit listener attached.
        if (GetOwner() is EHNinomaeIna ownerIna) 
        {
            r_OwningIna = ownerIna;
            r_OwningIna.AddPortal(this);

            r_OwningIna.CharacterDamageComponent.r_OnCharacterWasHit += OnInaWasHitEvent;
        }
    }

    public override void OnDespawned()
    {
        base.OnDespawned();

        // Re-enables the sprite object so the pooled portal starts visible on its next spawn.
        SpriteComponent.gameObject.SetActive(true);

        r_OwningIna?.RemovePortal(this);

        // Unsubscribe before clearing the reference; otherwise the old owner would keep calling
        // into a despawned portal.
        if (r_OwningIna != null)
        {
            r_OwningIna.CharacterDamageComponent.r_OnCharacterWasHit -= OnInaWasHitEvent;
        }
        r_OwningIna = null;
    }

    public override void SetOwner(EHActor OwningActor)
    {
        base.SetOwner(OwningActor);
    }

    public void BeginDestroyPortal()
    {
        ActorStateMachine.SetTrigger(Anim_DestroyPortal);
        r_IsArmed = false;
    }

    public void BeginExplodePortal()
    {
        ActorStateMachine.SetTrigger(Anim_ExplodePortal);
        CachedAttackComponent.SetDefaultHitData(ExplodeHitData);
        r_IsArmed = false;
    }

    public void OnDespawnPortal()
    {
        EHGameInstance.Instance.SpawnPoolManager.DespawnObject(this);
    }

    /// <summary>
    /// Attacking only removes the portal from its owner's list; the portal itself stays spawned
    /// here.
    /// </summary>
    private void OnPortalAttack()
    {
        if (r_OwningIna)
        {
            r_OwningIna.RemovePortal(this);
        }
    }
    
    private void OnInaWasHitEvent(FHitData HitData)
    {
        if (!r_OwningIna)
        {
            return;
        }

        // A blocked hit, or one that left no hitstun effect, leaves the portal registered.
        EHHitstunEffect hitstunEffect = (EHHitstunEffect)r_OwningIna.EffectManagerComponent.GetFirstEffectOfType(EEffectType.HitStun);
        if (!hitstunEffect || hitstunEffect.r_WasBlocked)
        {
            return;
        }

        r_OwningIna.RemovePortal(this);
    }

    public override float GetActorAttackDirection()
    {
        // The result is positive when the portal is to the right of Ina, and it needs r_OwningIna
        // to be set.
        return r_Position.X - r_OwningIna.r_Position.X;
    }

    public override void LoadStateHolder(EHStateHolder ReloadedState)
    {
        base.LoadStateHolder(ReloadedState);
        // Re-point the typed reference at the reloaded holder so the properties read the restored
        // values.
        inaPortalStateHolder = ReloadedState as InaPortalStateHolder;
    }
}
