/*
 * Defines pooled projectiles that the spawn pool activates and deactivates. The base projectile
 * registers its hitbox only while spawned, gets its motion from a velocity set at launch, and
 * returns to the pool on request or when a round resets. EHGreatSakamataStrike adds nothing to it.
 * EHGuraTrident hovers and turns toward the opponent for a countdown, then either fires at once or
 * waits for the Special button to be released. It falls harmlessly if its owner is hit first. All
 * of its per-use state sits in a holder so that save and load can restore it.
 */
using UnityEngine;
using VeldeTra.ProjectHolo;

[RequireComponent(typeof(EHPhysics2D))]
[RequireComponent(typeof(EHAttackComponent))]
public class EHBaseProjectile : EHSpawnableActor
{
    /// <summary>
    /// The launch direction is multiplied by this value, so (1,0) gives a velocity of (5,0).
    /// </summary>
    [SerializeField] protected float LaunchSpeed = 5.0f;
    protected EHPhysics2D CachedPhysics;
    protected EHAttackComponent CachedAttackComponent;
    private readonly int Anim_HitConfirm = Animator.StringToHash("HitConfirm");
    private EHHitboxComponent HitboxComponent;

    /// <summary>
    /// Margin beyond the world's X bounds (and below Y 0 for the trident) that a projectile must
    /// pass before it counts as outside.
    /// </summary>
    [SerializeField] protected float DespawnBounds = 1;

    [SerializeField] private bool SetDirectionOfOwner = false;

    [SerializeField] protected bool TriggerOnHitConfirm = false;

    [SerializeField] protected bool SpawnWithinWorldBounds = false;

    protected override void Awake()
    {
        base.Awake();
        CachedPhysics = GetComponent<EHPhysics2D>();
        CachedAttackComponent = GetComponent<EHAttackComponent>();
        HitboxComponent = GetComponent<EHHitboxComponent>();

        CachedAttackComponent.r_OnAttackEvent += OnProjectileHitTarget;

        // Without a GameState at Awake, the projectile never subscribes and so ignores round
        // resets.
        if(EHGameInstance.Instance.GameState)
        {
            EHGameInstance.Instance.GameState.OnResetRound += OnRoundReset;
        }
    }

    public override void OnSpawned()
    {
        base.OnSpawned();
        if(SpawnWithinWorldBounds)
        {
            EHLocalGameMode GameMode = (EHLocalGameMode)EHGameInstance.Instance.GameMode;
            float MinBounds = GameMode.GameWorldSettings.MinBounds;
            float MaxBounds = GameMode.GameWorldSettings.MaxBounds;

            // Clamp the position between the start bounds of the game
            float ClampedXPosition = Mathf.Max(MinBounds, Mathf.Min(MaxBounds, r_Position.X));
            r_Position = new FVector2(ClampedXPosition, r_Position.Y);
        }

        if(SetDirectionOfOwner && GetOwner())
        {
            // Mathf.Sign returns 1 for zero, so an owner with zero X scale faces right. Only the X
            // facing is copied; the projectile keeps its own Y scale.
            r_Scale = new FVector2(Mathf.Sign(GetOwner().r_Scale.X), r_Scale.Y);
        }

        // Registered on every spawn and removed in OnDespawned, so pooled instances only collide
        // while active.
        EHGameInstance.Instance.HitboxManager.AddHitboxComponent(HitboxComponent);
    }

    public override void OnDespawned()
    {
        // Clearing the owner here also runs overrides such as the trident's, which unlinks itself
        // from its character.
        SetOwner(null);
        EHGameInstance.Instance.HitboxManager.RemoveHitboxComponent(HitboxComponent);

        base.OnDespawned();
    }

    private void OnProjectileHitTarget()
    {
        if(TriggerOnHitConfirm)
        {
            // Only playable-character owners have a state machine to trigger.
            if(GetOwner() is EHPlayableCharacter playableCharacter)
            {
                playableCharacter.ActorStateMachine.SetTrigger(Anim_HitConfirm);
            }
        }
    }

    public virtual void OnLaunchProjectile(FVector2 LaunchDirection)
    {
        // Subclasses may override this; the trident only records the direction.
        CachedPhysics.r_Velocity = LaunchDirection * LaunchSpeed;
    }

    public bool GetSpawnWithinBounds()
    {
        return SpawnWithinWorldBounds;
    }
    
    /// <summary>
    /// Despawns the Active Projectile
    /// </summary>
    public void OnBeginDespawnProjectile()
    {
        EHGameInstance.Instance.SpawnPoolManager.DespawnObject(this);
    }

    protected virtual void OnRoundReset()
    {
        // Inactive pooled instances ignore the reset, so they are not despawned twice.
        if(!r_IsActive)
        {
            return;
        }
        OnBeginDespawnProjectile();
    }

    protected bool CheckOutsideWorldBounds()
    {
        EHLocalGameMode GameMode = this.GetGameMode<EHLocalGameMode>();
        if(!GameMode)
        {
            // Without a valid game mode the projectile is treated as inside the bounds.
            Debug.LogWarning("Invalid GameMode");
            return false;
        }
        
        float MaxBounds = GameMode.GameWorldSettings.MaxBounds;
        float MinBounds = GameMode.GameWorldSettings.MinBounds;

        // With a max of 8 and a margin of 1, X 9.01 is outside and X 9 is not.
        return r_Position.X > MaxBounds + DespawnBounds || r_Position.X < MinBounds - DespawnBounds;
    }
}

public class EHGreatSakamataStrike : EHBaseProjectile
{
}

public class EHGuraTrident : EHBaseProjectile, ITickable
{
    /// <summary>
    /// Keeping these values in an actor state holder lets save and load capture countdown, hold
    /// time, and visual flags together.
    /// </summary>
    private class GuraTridentStateHolder : ActorStateHolder
    {
        public int TimeRemainingBeforeLaunch;
        public bool IsLaunched;
        public int ActiveFrames;
        public bool WasInitialized;
        public EHGawrGura OwningGuraCharacter;
        public bool TridentTrailActive;
        public bool OutlineActive;
        public EHPlayableCharacter CachedOpponent;
        public FVector2 TridentRight;
        public Color TridentColor;
    }

    [SerializeField] private SpriteRenderer OutlineSpriteRenderer;

    [SerializeField] private TrailRenderer TridentTrail;

    /// <summary>
    /// Number of ticks the trident hovers before deciding between immediate release and waiting for
    /// the button.
    /// </summary>
    [SerializeField] private int MinimumTimeBeforeLaunch = 10;

    /// <summary>
    /// Lerp factor applied each tick, so 0.02 closes 2% of the gap between the current facing and
    /// the opponent direction.
    /// </summary>
    [SerializeField] private float FollowSpeed = 0.02f;

    /// <summary>
    /// Entries are scanned in order and the first with FramesHeld ≤ ActiveFrames wins. A
    /// longer-hold entry is only reached if it comes before the shorter ones.
    /// </summary>
    [SerializeField] private FTridentSpeedData[] SpeedData;

    [SerializeField] private GameObject HitboxContainer;

    private readonly int OutlinePropertyId = Shader.PropertyToID("_OutlineColor");

    private GuraTridentStateHolder guraTridentStateHolder;

    private EHGawrGura r_OwningGuraCharacter { get => guraTridentStateHolder.OwningGuraCharacter; set => guraTridentStateHolder.OwningGuraCharacter = value; }
    private EHPlayableCharacter r_CachedOpponent { get => guraTridentStateHolder.CachedOpponent; set => guraTridentStateHolder.CachedOpponent = value; }
    private int r_TimeRemainingBeforeLaunch { get => guraTridentStateHolder.TimeRemainingBeforeLaunch; set => guraTridentStateHolder.TimeRemainingBeforeLaunch = value; }
    private bool r_IsLaunched { get => guraTridentStateHolder.IsLaunched; set => guraTridentStateHolder.IsLaunched = value; }
    private int r_ActiveFrames { get => guraTridentStateHolder.ActiveFrames; set => guraTridentStateHolder.ActiveFrames = value; }
    private bool r_WasInitialized { get => guraTridentStateHolder.WasInitialized; set => guraTridentStateHolder.WasInitialized = value; }
    /// <summary>
    /// Each setter also pushes its value to the scene objects. The trail flag also switches the
    /// hitbox container, so the trident can only hit while trailing.
    /// </summary>
    private bool r_TridentTrailActive { get => guraTridentStateHolder.TridentTrailActive; set { guraTridentStateHolder.TridentTrailActive = value; TridentTrail.gameObject.SetActive(value); HitboxContainer.SetActive(value); } }
    private bool r_OutlineActive { get => guraTridentStateHolder.OutlineActive; set { guraTridentStateHolder.OutlineActive = value; OutlineSpriteRenderer.gameObject.SetActive(value); } }
    private FVector2 r_TridentRight { get => guraTridentStateHolder.TridentRight; set { guraTridentStateHolder.TridentRight = value; transform.right = value; } }
    private Color r_TridentColor { get => guraTridentStateHolder.TridentColor; set { guraTridentStateHolder.TridentColor = value; SpriteComponent.color = value; } }

    protected override void Awake()
    {
        base.Awake();
        // The base Awake builds the holder through InitializeActorStateHolder, so this cast yields
        // the trident holder.
        guraTridentStateHolder = actorStateHolder as GuraTridentStateHolder;
    }

    protected override SceneComponentState InitializeActorStateHolder()
    {
        return new GuraTridentStateHolder();
    }

    /// <summary>
    /// tick function to adjust the gura trident behaviors
    /// </summary>
    public void Tick()
    {
        // Countdown phase. With MinimumTimeBeforeLaunch 10, the decision happens on the tenth
        // tick. ActiveFrames does not advance until the countdown ends, so hold time counts only
        // the frames after it.
        if(r_TimeRemainingBeforeLaunch > 0)
        {
            r_TimeRemainingBeforeLaunch--;
            if(r_TimeRemainingBeforeLaunch == 0)
            {
                if(!(r_IsLaunched || r_OwningGuraCharacter.CharacterInputComponent.IsButtonHeld(EHBaseController.EButtonInput.Special)))
                {
                    ReleaseGuraTrident();
                    return;
                }
                
                // Listen for the release of the special button (to release the trident)
                if(r_OwningGuraCharacter)
                {
                    // Marks that the handlers were attached, so OnDespawned detaches them only in
                    // that case.
                    r_WasInitialized = true;
                    r_OwningGuraCharacter.CharacterInputComponent.OnButtonInputPressed += OnSpecialInputReleasedButton;
                    r_OwningGuraCharacter.CharacterDamageComponent.r_OnCharacterWasHit += OnCharacterHitEvent;
                }
            }
            return;
        }

        EHLocalGameMode GameMode = this.GetGameMode<EHLocalGameMode>();
        if(r_Position.X > GameMode.GameWorldSettings.MaxBounds + DespawnBounds
            || r_Position.X < GameMode.GameWorldSettings.MinBounds - DespawnBounds
            || r_Position.Y < 0 - DespawnBounds)
        {
            EHGameInstance.Instance.SpawnPoolManager.DespawnObject(this);
        }

        if(!r_IsLaunched && r_CachedOpponent)
        {
            // Pulses the outline alpha as |sin(0.05·frames)|, one full cycle about every 63 ticks.
            float NewAlphaValue = Mathf.Abs(Mathf.Sin(0.05f * r_ActiveFrames));
            Color OutlineColor = OutlineSpriteRenderer.material.GetColor(OutlinePropertyId);
            OutlineColor.a = NewAlphaValue;
            OutlineSpriteRenderer.material.SetColor(OutlinePropertyId, OutlineColor);

            FVector2 TargetDirection = (r_CachedOpponent.GetActorCenterPoint() - r_Position).SafeNormalized;
            // The trident keeps turning toward the opponent's center only until it is launched.
            r_TridentRight = FVector2.Lerp(r_TridentRight, TargetDirection, FollowSpeed);
        }

        r_ActiveFrames++;
    }

    public override void OnSpawned()
    {
        base.OnSpawned();

        // Pooled instances are reused, so all per-use state is reset here. Gravity is turned off
        // so the trident hovers.
        ActorPhysics.r_Velocity = FVector2.Zero;

        r_IsLaunched = false;
        ActorPhysics.r_UseGravity = false;
        r_TridentTrailActive = false;

        r_ActiveFrames = 0;
        r_OwningGuraCharacter = (EHGawrGura)GetOwner();
        r_TridentColor = Color.white;
        r_TimeRemainingBeforeLaunch = MinimumTimeBeforeLaunch;
        r_CachedOpponent = r_OwningGuraCharacter.CachedOpponent;
        r_OutlineActive = true;
    }

    public override void OnDespawned()
    {
        if(r_WasInitialized && r_OwningGuraCharacter)
        {
            r_WasInitialized = false;
            r_OwningGuraCharacter.CharacterInputComponent.OnButtonInputPressed -= OnSpecialInputReleasedButton;
            r_OwningGuraCharacter.CharacterDamageComponent.r_OnCharacterWasHit -= OnCharacterHitEvent;
        }

        base.OnDespawned();

        // Runs after the base despawn, whose SetOwner(null) has already cleared the owner link.
        r_CachedOpponent = null;
    }

    private void OnSpecialInputReleasedButton(EHBaseController.EButtonInput ButtonInput, bool WasPressed)
    {
        // Only a release event of Special before launch fires the trident.
        if(r_IsLaunched || WasPressed)
        {
            return;
        }
        if(ButtonInput != EHBaseController.EButtonInput.Special)
        {
            return;
        }
        ReleaseGuraTrident();
    }

    private void ReleaseGuraTrident()
    {
        r_TridentTrailActive = true;
        r_OutlineActive = false;
        // Clearing the trail stops a streak drawn from the hover position.
        TridentTrail.Clear();
        ActorPhysics.r_Velocity = r_TridentRight * LaunchSpeed;
        // Velocity is first set to facing times LaunchSpeed and then scaled. With LaunchSpeed 5,
        // facing (1,0) and SpeedScale 2, the result is (10,0).
        SetSpeedFromFramesHeld();
        r_IsLaunched = true;
                        
        AudioActorComponent.PlayAudioClipById("trirelease");

        EHHitFX HitFX = this.SpawnActor<EHHitFX>(EHGameInstance.Instance.VisualFX, r_Position + (r_TridentRight * 2));
        HitFX.StartHitFX(EHitFXType.GuraSplash);
        // The splash spawns two units ahead along the facing and is rotated to match it. For
        // example, facing (0,1) gives 90 degrees.
        HitFX.r_ZRotation = Mathf.Atan2(r_TridentRight.Y, r_TridentRight.X) * Mathf.Rad2Deg;
    }

    private void OnCharacterHitEvent(FHitData HitData)
    {
        if(r_IsLaunched)
        {
            return;
        }
        // Getting hit drops an unlaunched trident: it pops up, falls under gravity, and turns
        // grey. It counts as launched so it cannot be released, and the trail and hitbox stay off.
        ActorPhysics.r_Velocity = FVector2.Up * 10;
        r_TridentColor = Color.gray;
        ActorPhysics.r_UseGravity = true;
        r_IsLaunched = true;
        r_OutlineActive = false;
    }

    public override void SetOwner(EHActor OwningActor)
    {
        base.SetOwner(OwningActor);
        // The previous owner's reference is cleared only if it still points at this trident.
        if(r_OwningGuraCharacter && r_OwningGuraCharacter.GuraTrident == this)
        {
            r_OwningGuraCharacter.GuraTrident = null;
        }
        r_OwningGuraCharacter = (EHGawrGura)OwningActor;
        if(r_OwningGuraCharacter)
        {
            r_OwningGuraCharacter.GuraTrident = this;
        }
    }

    public override void OnLaunchProjectile(FVector2 LaunchDirection)
    {
        // The trident does not move at launch; the direction only sets its initial aim.
        r_TridentRight = LaunchDirection;        
    }

    public void SetSpeedFromFramesHeld()
    {
        foreach(var TridentSpeedData in SpeedData)
        {
            if(r_ActiveFrames >= TridentSpeedData.FramesHeld)
            {
                ActorPhysics.r_Velocity *= TridentSpeedData.SpeedScale;
                CachedAttackComponent.SetDefaultHitData(TridentSpeedData.HitData);
                break;
            }
        }
    }

    public override float GetActorAttackDirection()
    {
        // A facing to the left gives a negative value.
        return r_TridentRight.X;
    }
    
    public override void LoadStateHolder(EHStateHolder ReloadedState)
    {
        base.LoadStateHolder(ReloadedState);
        // The holder is replaced directly, bypassing the setters, so its flags, facing, and color
        // are applied to the scene objects by hand.
        guraTridentStateHolder = ReloadedState as GuraTridentStateHolder;
        
        bool TridentTrailActive = guraTridentStateHolder.TridentTrailActive;
        TridentTrail.gameObject.SetActive(TridentTrailActive);
        HitboxContainer.SetActive(TridentTrailActive);
        OutlineSpriteRenderer.gameObject.SetActive(r_OutlineActive);
        transform.right = r_TridentRight;
        SpriteComponent.color = r_TridentColor;
    }
}
