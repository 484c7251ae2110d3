/*
 * An air dash effect. When it begins, it launches the owner horizontally at MaxDashSpeed in its
 * facing direction, with LaunchSpeed as vertical speed. Each tick it then eases the horizontal
 * speed between the max and min values along DashCurve, leaving vertical speed alone. The dash
 * ends early once the owner lands or gains a HitStun effect, and both cases only set the
 * ready-to-remove flag. The signed speeds and the cached components sit in the state holder, so a
 * rollback resumes the dash exactly.
 */
using UnityEngine;
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.CharacterComponent;

[CreateAssetMenu(menuName = "GameplayEffects/StandardEffects/DashEffect", fileName = "DashEffect", order = 1)]
public class EHDashEffect : EHEffect
{
    [SerializeField] private AnimationCurve DashCurve;
    
    [SerializeField] private float MaxDashSpeed;
    [SerializeField] private float MinDashSpeed;
    
    [SerializeField] private float LaunchSpeed;
    
    #region StateHolder
    protected class DashEffectStateHolder : EffectStateHolder
    {
        public float AdjustedMaxDashSpeed;
        public float AdjustedMinDashSpeed;
        public EHPhysics2D CachedPhysics;
        public EHMovementComponent CachedMovement;
    }

    private float r_AdjustedMaxDashSpeed
    {
        get => dashEffectStateHolder.AdjustedMaxDashSpeed;
        set => dashEffectStateHolder.AdjustedMaxDashSpeed = value;
    }
    
    private float r_AdjustedMinDashSpeed
    {
        get => dashEffectStateHolder.AdjustedMinDashSpeed;
        set => dashEffectStateHolder.AdjustedMinDashSpeed = value;
    }
    
    private EHPhysics2D r_CachedPhysics
    {
        get => dashEffectStateHolder.CachedPhysics;
        set => dashEffectStateHolder.CachedPhysics = value;
    }
    
    private EHMovementComponent r_CachedMovement
    {
        get => dashEffectStateHolder.CachedMovement;
        set => dashEffectStateHolder.CachedMovement = value;
    }
    
    protected override EffectStateHolder CreateNewEffectSaveState()
    {
        return new DashEffectStateHolder();
    }
    
    private DashEffectStateHolder dashEffectStateHolder;
    #endregion

    protected override void Awake()
    {
        base.Awake();
        dashEffectStateHolder = EffectSaveState as DashEffectStateHolder;
    }

    public override void InitializeEffect(EHEffectManagerComponent EffectManagerComponent)
    {
        base.InitializeEffect(EffectManagerComponent);
        DurationType = EEffectDuration.Duration;        
        EffectType = EEffectType.Dash;
    }

    public override void OnBeginEffect()
    {
        base.OnBeginEffect();

        // The cast requires the effect's owner to be an EHPlayableCharacter.
        var EffectOwnerActor = (EHPlayableCharacter)r_EffectManagerComponent.GetAssociatedActor();
        
        r_CachedMovement = EffectOwnerActor.MovementComponent;
        r_CachedMovement.SetMaxCustomSpeed(MaxDashSpeed);

        r_CachedPhysics = EffectOwnerActor.ActorPhysics;
        
        // The sign of the horizontal scale gives the facing direction. For example, scale X of -1
        // with MaxDashSpeed 8 stores -8, so the dash goes left. A scale of exactly 0 counts as
        // facing right, because Mathf.Sign returns 1 for 0.
        r_AdjustedMaxDashSpeed = Mathf.Sign(EffectOwnerActor.r_Scale.X) * MaxDashSpeed;
        r_AdjustedMinDashSpeed = Mathf.Sign(EffectOwnerActor.r_Scale.X) * MinDashSpeed;
        
        r_CachedPhysics.r_Velocity = new FVector2(r_AdjustedMaxDashSpeed, LaunchSpeed);
        // The handler is subscribed here and removed in OnEndEffect. Each begin adds one
        // subscription, so every begin must be paired with an end.
        r_EffectManagerComponent.r_OnEffectAdded += OnEffectAddedEvent;
    }
    
    public override void TickEffect()
    {
        base.TickEffect();
        
        // Landing, or an earlier removal request, stops the dash. The early return keeps the curve
        // from overwriting velocity after that point.
        if (!r_CachedMovement.r_IsInAir || r_ReadyToRemove)
        {
            r_ReadyToRemove = true;
            return;
        }
        
        // This is normalized progress over the duration. For example, frame 5 of 20 evaluates the
        // curve at 0.25. A curve value of 0 then maps to the min speed and a value of 1 to the max
        // speed.
        float CurveFrame = DashCurve.Evaluate((float)r_FramesPassed / DurationFrames);
        float DesiredVelocity = Mathf.Lerp(r_AdjustedMinDashSpeed, r_AdjustedMaxDashSpeed, CurveFrame);
        // Only X is replaced, so gravity and any other vertical change carry through.
        r_CachedPhysics.r_Velocity = new FVector2(DesiredVelocity, r_CachedPhysics.r_Velocity.Y);
    }

    public override void OnEndEffect()
    {
        base.OnEndEffect();
        r_EffectManagerComponent.r_OnEffectAdded -= OnEffectAddedEvent;
    }
    
    private void OnEffectAddedEvent(EEffectType EffectType)
    {
        // Getting hit ends the dash on its next tick.
        if (EffectType == EEffectType.HitStun)
        {
            r_ReadyToRemove = true;
        }
    }
    
    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);
        dashEffectStateHolder = ReloadState as DashEffectStateHolder;
    }
}
