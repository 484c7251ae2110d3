/*
 * A multi-hit fireball. Each attack it lands, and each health update it receives, counts as a hit.
 * Below MaxHits, a hit stops the fireball, disables its hitboxes and waits DelayBetweenHits ticks,
 * then restores the velocity saved at launch. On reaching MaxHits it triggers its destroy
 * animation. It despawns through OnDespawnFireball, which Tick also calls when the fireball leaves
 * the world bounds. Counters, the saved velocity and the hitbox state live in a state holder that
 * LoadStateHolder swaps in and re-applies.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;

public class EHKiaraFireBall : EHBaseProjectile, ITickable 
{
    private readonly int Anim_DestroyFireBall = Animator.StringToHash("Destroy");

    [SerializeField]
    private int MaxHits;

    [SerializeField]
    private int DelayBetweenHits;

    [SerializeField]
    private EHHitbox[] Hitboxes;

    private KiaraFireBallStateHolder kiaraFireBallStateHolder;

    private int r_CurrentHits
    {
        get => kiaraFireBallStateHolder.CurrentHits;
        set => kiaraFireBallStateHolder.CurrentHits = value;
    }

    private int r_FramesRemaining
    {
        get => kiaraFireBallStateHolder.FramesRemaining;
        set => kiaraFireBallStateHolder.FramesRemaining = value;
    }

    private FVector2 r_CachedVelocity
    {
        get => kiaraFireBallStateHolder.CachedVelocity;
        set => kiaraFireBallStateHolder.CachedVelocity = value;
    }

    private bool r_IsHitboxActive
    {
        get => kiaraFireBallStateHolder.IsHitboxActive;
        set => kiaraFireBallStateHolder.IsHitboxActive = value;
    }

    class KiaraFireBallStateHolder : ActorStateHolder
    {
        public int CurrentHits = 0;
        public int FramesRemaining = 0;
        public FVector2 CachedVelocity = FVector2.Zero;
        public bool IsHitboxActive = false;
    }

    protected override void Awake()
    {
        base.Awake();

        CachedAttackComponent.r_OnAttackEvent += OnFireballWasHit;

        DamageComponent.r_OnHealthUpdatedEvent += OnHealthUpdatedEvent;

        kiaraFireBallStateHolder = actorStateHolder as KiaraFireBallStateHolder;
    }

    protected override SceneComponentState InitializeActorStateHolder()
    {
        return new KiaraFireBallStateHolder();
    }

    public void Tick()
    {
        if (CheckOutsideWorldBounds())
        {
            OnDespawnFireball();
            return;
        }

        // With DelayBetweenHits set to 3, the hitboxes stay off for three ticks; on the third tick
        // the counter reaches 0 and movement resumes.
        if (r_FramesRemaining > 0) {
            r_FramesRemaining--;
            if (r_FramesRemaining <= 0) {
                SetHitboxesActive(true);
                // Restores the launch velocity cached in OnLaunchProjectile, because the pause set
                // the velocity to zero.
                ActorPhysics.r_Velocity = r_CachedVelocity;
            }
        }
    }

    public override void OnSpawned()
    {
        base.OnSpawned();

        // Reset on each spawn, since a pooled fireball may carry hit counts and disabled hitboxes
        // from its last use.
        SetHitboxesActive(true);
        r_FramesRemaining = 0;
        r_CurrentHits = 0;

        AudioActorComponent.PlayAudioClipById("burn");
    }

    /// <summary>
    /// Any health update counts as one hit, the same as the fireball landing an attack.
    /// </summary>
    private void OnHealthUpdatedEvent(FHitData HitData) 
    {
        OnFireballWasHit();
    }

    public void OnDespawnFireball()
    {
        ActorStateMachine.ResetToDefault();
        EHGameInstance.Instance.SpawnPoolManager.DespawnObject(this);
    }

    private void OnFireballWasHit()
    {
        r_CurrentHits += 1;
        // With MaxHits set to 3, the first two hits pause the fireball and the third starts its
        // destruction.
        if (r_CurrentHits >= MaxHits)
        {
            StartFireBallDestroy();
            return;
        }

        SetHitboxesActive(false);
            
        ActorPhysics.r_Velocity = FVector2.Zero;
        r_FramesRemaining = DelayBetweenHits;
    }

    public override void OnLaunchProjectile(FVector2 LaunchDirection)
    {
        base.OnLaunchProjectile(LaunchDirection);

        // Captures the velocity that the base launch set, so that pauses can restore it.
        r_CachedVelocity = ActorPhysics.r_Velocity;
    }

    private void StartFireBallDestroy() 
    {
        ActorStateMachine.SetTrigger(Anim_DestroyFireBall);

        ActorPhysics.r_Velocity = FVector2.Zero;
        // Clears any pending countdown so Tick cannot restart movement during the destroy
        // animation.
        r_FramesRemaining = 0;

        SetHitboxesActive(false);
    }

    private void SetHitboxesActive(bool Active)
    {
        foreach (EHHitbox hitbox in Hitboxes)
        {
            hitbox.gameObject.SetActive(Active);
        }

        // Recorded in the holder because the hitbox GameObjects' active flags are not part of the
        // saved state.
        r_IsHitboxActive = Active;
    }

    public override void LoadStateHolder(EHStateHolder ReloadedState) 
    {
        base.LoadStateHolder(ReloadedState);
        kiaraFireBallStateHolder = ReloadedState as KiaraFireBallStateHolder;

        // Re-applies the saved flag to the scene objects so the hitboxes match the reloaded state.
        SetHitboxesActive(kiaraFireBallStateHolder.IsHitboxActive);
    }
}
