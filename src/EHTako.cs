/*
 * A summoned projectile owned by an Ina character. On spawn it registers with Ina and caches the
 * owner's opponent. When it is grounded and horizontally within AttackRange of that opponent, it
 * triggers its attack animation. On death it disables its collider and is launched away from the
 * attacker. It despawns when it leaves the world bounds or falls below a height. Listed objects
 * are reset on disable, and per-spawn state sits in a state holder that LoadStateHolder replaces.
 */
using UnityEngine;

using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.Physics;

public class EHTako : EHBaseProjectile, ITickable
{
    [SerializeField]
    private FVector2 DeadLaunchVector = FVector2.One;

    [SerializeField]
    private FHitData AttackHitData;

    [SerializeField]
    private FHitData DefaultHitData;

    [SerializeField]
    private float AttackRange = 1.5f;

    private EHBoxCollider2D BoxCollider;

    [SerializeField]
    private GameObject[] ReactivateObjects;

    [SerializeField]
    private GameObject[] DeactivateObjects;

    private EHMovementComponentBase MovementComponent;

    private static readonly int Anim_IsDead = Animator.StringToHash("IsDead");
    private static readonly int Anim_Attack = Animator.StringToHash("Attack");

    private TakoStateHolder takoStateHolder;

    private bool r_ReadyToAttack
    {
        get => takoStateHolder.ReadyToAttack;
        set => takoStateHolder.ReadyToAttack = value;
    }

    private EHNinomaeIna OwningIna
    {
        get => takoStateHolder.OwningIna;
        set => takoStateHolder.OwningIna = value;
    }

    private EHPlayableCharacter CachedOpponent
    {
        get => takoStateHolder.CachedOpponent;
        set => takoStateHolder.CachedOpponent = value;
    }

    class TakoStateHolder : ActorStateHolder 
    {
        public bool ReadyToAttack = false;
        public EHNinomaeIna OwningIna = null;
        public EHPlayableCharacter CachedOpponent = null;
    }

    protected override void Awake()
    {
        base.Awake();

        BoxCollider = GetComponent<EHBoxCollider2D>();

        // The death handler is only hooked when a damage component exists.
        if (DamageComponent) 
        {
            DamageComponent.r_OnDeadEvent += OnTakoDead;
        }

        MovementComponent = GetComponent<EHMovementComponentBase>();

        takoStateHolder = actorStateHolder as TakoStateHolder;
    }
    protected override SceneComponentState InitializeActorStateHolder()
    {
        return new TakoStateHolder();
    }

    /// <summary>
    /// Puts the listed objects back to their on/off defaults whenever the tako is disabled, so the
    /// next spawn from the pool starts with the same setup.
    /// </summary>
    private void OnDisable()
    {
        foreach (var reactivateObject in ReactivateObjects)
        {
            reactivateObject.SetActive(true);
        }

        foreach (var deactivateObject in DeactivateObjects)
        {
            deactivateObject.SetActive(false);
        }
    }

    public override void OnLaunchProjectile(FVector2 LaunchDirection)
    {
        base.OnLaunchProjectile(LaunchDirection);
        // Faces along the launch direction: a leftward launch gives an X scale of -1, and zero or
        // rightward gives 1, since Mathf.Sign returns 1 for 0.
        r_Scale = new FVector2(Mathf.Sign(LaunchDirection.X), 1.0f);
    }

    public void Tick()
    {
        // Despawns when the tako leaves the world bounds or falls below y = -10.
        if (CheckOutsideWorldBounds())
        {
            OnDespawnTako();
        }

        if (r_Position.Y < -10) 
        {
            OnDespawnTako();
        }

        // For example, with a range of 1.5, a 1.2 gap triggers the attack and a 1.5 gap does not.
        // The trigger is set again on every tick the condition holds.
        if (!MovementComponent.r_IsInAir && CachedOpponent && Mathf.Abs(r_Position.X - CachedOpponent.r_Position.X) < AttackRange)
        {
            SetReadyToAttack();
        }
    }

    private void OnTakoDead(EHAttackComponent Instigator)
    {
        BoxCollider.SetColliderActive(false);

        var launchVector = DeadLaunchVector;
        // Flips the launch away from the attacker: a tako at x = 0 hit from x = 2 gets a sign of
        // -1 and flies left.
        launchVector.X *= Mathf.Sign(r_Position.X - Instigator.GetActorPosition().X);
        ActorPhysics.r_Velocity = launchVector;
        ActorStateMachine.SetTrigger(Anim_IsDead);
    }

    public override void OnSpawned() 
    {
        base.OnSpawned();
        DamageComponent.ResetDamageComponent();
        if (BoxCollider) 
        {
            BoxCollider.SetColliderActive(true);
            BoxCollider.UpdateColliderSize();
        }

        // Registers with the owning Ina and remembers the opponent's possessed character for the
        // range check in Tick.
        EHPlayableCharacter ownerCharacter = (EHPlayableCharacter)GetOwner();
        OwningIna = (EHNinomaeIna)ownerCharacter;
        OwningIna.AddTako(this);

        if (ownerCharacter) 
        {
            EHBaseController opponent = ownerCharacter.CharacterController.GetOpponentController();
            CachedOpponent = opponent.PossessedCharacter;
        }

        // Starts each spawn with the default hit data; OnStartTakoAttack later stops movement and
        // swaps in AttackHitData.
        CachedAttackComponent.SetDefaultHitData(DefaultHitData);
        r_ReadyToAttack = false;
    }

    public override void OnDespawned()
    {
        base.OnDespawned();

        OwningIna.RemoveTako(this);
        CachedOpponent = null;
        OwningIna = null;

        // Clears the triggers so a reused tako does not replay its death or attack on the next
        // spawn.
        ActorStateMachine.ResetTrigger(Anim_IsDead);
        ActorStateMachine.ResetTrigger(Anim_Attack);
    }

    public void SetReadyToAttack()
    {
        r_ReadyToAttack = true;
        ActorStateMachine.SetTrigger(Anim_Attack);
    }

    public void OnDespawnTako() 
    {
        ActorStateMachine.ResetToDefault();
        EHGameInstance.Instance.SpawnPoolManager.DespawnObject(this);
    }

    public void OnStartTakoAttack() 
    {
        ActorPhysics.r_Velocity = FVector2.Zero;
        CachedAttackComponent.SetDefaultHitData(AttackHitData);
    }

    public override void LoadStateHolder(EHStateHolder ReloadedState) 
    {
        base.LoadStateHolder(ReloadedState);
        // Re-point the typed reference at the reloaded holder so the properties read the restored
        // values.
        takoStateHolder = ReloadedState as TakoStateHolder;
    }
}
