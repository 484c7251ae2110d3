/*
 * Base for components that live on an EHActor. Awake caches the sibling EHActor, and the public
 * members forward position, scale, rotation, time scale, active flag and owner straight to it, so
 * subclasses and callers read and write actor state in one place. GetGameMode casts the global
 * game instance's game mode.
 */
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.Core;
using UnityEngine;

[RequireComponent(typeof(EHActor))]
public abstract class EHActorComponent : MonoBehaviour
{
    #region Wrapper class
    
    protected EHActor AssociatedActor;
    public float ActorDeltaTime => AssociatedActor.ActorDeltaTime;

    /// <summary>
    /// Subclasses that override Awake must call base.Awake first, because every forwarding member
    /// dereferences AssociatedActor and throws if it is used before this runs.
    /// </summary>
    protected virtual void Awake()
    {
        AssociatedActor = GetComponent<EHActor>();
        if(AssociatedActor == null) Debug.LogWarning("Component Missing Type Actor");
    }

    public void SetActorPosition(FVector2 NewPosition)
    {
        AssociatedActor.r_Position = NewPosition;
    }

    public FVector2 GetActorPosition()
    {
        return AssociatedActor.r_Position;
    }

    public FVector2 GetActorLocalScale()
    {
        return AssociatedActor.r_Scale;
    }

    public void SetActorLocalScale(FVector2 LocalScale)
    {
        AssociatedActor.r_Scale = LocalScale;
    }

    public void SetActorZRotation(float ZDegrees)
    {
        AssociatedActor.r_ZRotation = ZDegrees;
    }

    public float GetActorZRotation()
    {
        return AssociatedActor.r_ZRotation;
    }

    public void SetActorTimeScale(float ActorTimeScale)
    {
        AssociatedActor.SetActorTimeScale(ActorTimeScale);
    }
    
    public EHActor GetAssociatedActor()
    {
        return AssociatedActor;
    }
   
    public EHActor GetActorOwner()
    {
        return AssociatedActor.GetOwner();
    }
    
    public float GetActorTimeScale()
    {
        return AssociatedActor.r_ActorTimeScale;
    }

    public bool GetIsActorActive()
    {
        return AssociatedActor.r_IsActive;
    }

    public T GetGameMode<T>() where T : EHBaseGameMode
    {
        // The as cast yields null when the current game mode isn't a T.
        return EHGameInstance.Instance.GameMode as T;
    }

    #endregion
}
