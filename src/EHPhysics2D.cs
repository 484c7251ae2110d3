/*
 * Gives an actor simple gravity and velocity integration, run each time the physics manager calls
 * UpdatePhysics. The component registers with that manager in Awake and whenever its actor is
 * enabled, and unregisters when the actor is disabled. Runtime values live in a nested state
 * holder behind the r_ properties, so SaveStateHolder and LoadStateHolder can snapshot and restore
 * them. The serialized fields only seed that holder in Awake. UseGravity is kept both in the
 * holder and in its own field.
 */
using UnityEngine;
using VeldeTra.ProjectHolo;

public class EHPhysics2D : EHActorComponent, ISerializable
{
    private EHPhysicsState physicsStateHolder = new EHPhysicsState();

    public FVector2 r_Velocity { get => physicsStateHolder.Velocity; set => physicsStateHolder.Velocity = value; }

    public bool r_UseTerminalVelocity { get => physicsStateHolder.UseTerminalVelocity; set => physicsStateHolder.UseTerminalVelocity = value; }

    public float r_TerminalVelocity { get => physicsStateHolder.TerminalVelocity; set => physicsStateHolder.TerminalVelocity = value; }

    /// <summary>
    /// The getter reads the field and the setter writes both copies. Save and load re-sync them, so
    /// the getter stays correct after a restore.
    /// </summary>
    public bool r_UseGravity { get => UseGravity; set { physicsStateHolder.UseGravity = value; UseGravity = value; } }
    
    public float r_GravityScale { get => physicsStateHolder.GravityScale; set => physicsStateHolder.GravityScale = value; }

    [Tooltip("The maximum fall velocity our character can reach before we cap out")]
    [SerializeField] private float TerminalVelocity = 10.0f;

    [Tooltip("The Scale at which we will apply gravity to our character")]
    public float GravityScale = 1.0f;

    [Tooltip("Toggles whether or not we want to limit the fall speed of our character. If set to false, our character will continuously increase velocity until they touch the ground")]
    [SerializeField] private bool UseTerminalVelocity = false;

    [Tooltip("If this is false we will not update velocity based on gravity")]
    [SerializeField] private bool UseGravity = true;

    protected override void Awake()
    {
        base.Awake();
        
        // Inspector values are copied into the holder before registration, so the first physics
        // update already uses them.
        r_UseGravity = UseGravity;
        r_GravityScale = GravityScale;
        r_UseTerminalVelocity = UseTerminalVelocity;
        r_TerminalVelocity = TerminalVelocity;
        EHGameInstance.Instance.PhysicsManager.AddPhysicsComponent(this);
        AssociatedActor.OnActorEnabled += OnActorEnable;
    }

    private void OnActorEnable(bool IsEnabled)
    {
        if (IsEnabled)
        {
            EHGameInstance.Instance.PhysicsManager.AddPhysicsComponent(this);
        }
        else
        {
            EHGameInstance.Instance.PhysicsManager.RemovePhysicsComponent(this);
        }
    }

    public const float GravityConst = 9.8f;

    /// <summary>
    /// Updates our current velocity based on how our actor interacts with Gravity, Friction, and other Force
    /// </summary>
    private void UpdateVelocityFromGravity()
    {
        if(!r_UseGravity)
        {
            return;
        }

        FVector2 newVelocity = r_Velocity;
        // With GravityScale 1 and a delta of 1/60, each update lowers Y velocity by about 0.163.
        newVelocity.Y -= r_GravityScale * GravityConst * ActorDeltaTime;

        if(r_UseTerminalVelocity)
        {
            // Only downward speed is capped. With a terminal velocity of 10, a Y of -12 becomes
            // -10, and upward velocity is untouched.
            newVelocity.Y = Mathf.Max(newVelocity.Y, -r_TerminalVelocity);
        }

        r_Velocity = newVelocity;
    }

    /// <summary>
    /// Updates our actor position based on our current velocity and how long its been since the last time we changed positions
    /// </summary>
    private void UpdatePositionFromVelocity()
    {
        SetActorPosition(GetActorPosition() + r_Velocity * ActorDeltaTime);
    }

    public void UpdatePhysics()
    {
        // Gravity is applied before movement, so the position step uses this update's velocity.
        UpdateVelocityFromGravity();
        UpdatePositionFromVelocity();
    }

    public EHStateHolder SaveStateHolder()
    {
        physicsStateHolder.UseGravity = UseGravity;
        // Returns the live holder object itself, not a separate snapshot.
        return physicsStateHolder;
    }

    public void LoadStateHolder(EHStateHolder ReloadState)
    {
        if(ReloadState == null)
        {
            return;
        }

        // The cast needs a holder produced by this component's SaveStateHolder; any other holder
        // type makes it throw.
        physicsStateHolder = (EHPhysicsState)ReloadState;
        UseGravity = physicsStateHolder.UseGravity;
    }

    private class EHPhysicsState : EHStateHolder
    {
        public FVector2 Velocity;
        public bool UseGravity;
        public float GravityScale;
        public bool UseTerminalVelocity;
        public float TerminalVelocity;
    }
}
