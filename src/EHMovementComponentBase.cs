/*
 * Tracks whether the actor is airborne, judging by whether its Y position is above zero on each
 * tick. The flag lives in a serializable state holder, and each change is pushed to the actor's
 * animator.
 */
using UnityEngine;

public class EHMovementComponentBase : EHActorComponent, ITickable, ISerializable
{
    #region Animator Ids
    private static readonly int Anim_IsInAir = Animator.StringToHash("IsInAir");
    #endregion
    #region Serialization Structures
    private class MovementStateHolder : EHStateHolder
    {
        public bool IsInAir;
    }
    private MovementStateHolder movementStateHolder;
    #endregion
    #region Properties
    public bool r_IsInAir { get => movementStateHolder.IsInAir; set => movementStateHolder.IsInAir = value; }
    #endregion
    protected override void Awake()
    {
        base.Awake();
        movementStateHolder = new MovementStateHolder();
    }
    public void Tick()
    {
        float ActorHeight = GetActorPosition().Y;
        // Acts only when the flag changes, so the animator is not set every tick; a height of
        // exactly zero counts as grounded.
        if (r_IsInAir != ActorHeight > 0)
        {
            r_IsInAir = (ActorHeight > 0);
            AssociatedActor.ActorStateMachine?.SetBool(Anim_IsInAir, r_IsInAir);
        }
    } 
    public MonoBehaviour BaseBehaviour => this;
    public EHStateHolder SaveStateHolder() => movementStateHolder;

    /// <summary>
    /// A holder of any other type becomes null here.
    /// </summary>
    public void LoadStateHolder(EHStateHolder ReloadState) => movementStateHolder = ReloadState as MovementStateHolder;
}
