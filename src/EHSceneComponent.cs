/*
 * Keeps an object's position, scale, Z rotation and active flag in a state holder that can be
 * saved and later loaded to rewind the object. Each r_ property writes both the holder and the
 * matching transform or GameObject state. Awake takes its holder from the overridable
 * InitializeActorStateHolder and seeds it from the transform. SaveStateHolder hands back the live
 * holder, and LoadStateHolder replaces it and pushes its values back onto the transform.
 */
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.Core;
using VeldeTra.ProjectHolo.Mods;
using UnityEngine;

/** Bare Minimum scene component that gets treated as the scene component for our game.
 * Local rules might also apply to this component */
public class EHSceneComponent : MonoBehaviour, ISerializable
{
    /** State Holder. Is meant to be used to serialize and deserialize character data at different instances of time */
    
    protected class SceneComponentState : EHStateHolder
    {
        /// <summary>
        /// These fields mirror the transform and the active flag, so one holder captures everything
        /// needed to restore the object.
        /// </summary>
        public FVector2 Position;
        public FVector2 Scale;
        public float ZRotation;
        public bool IsActive;
    }
    
    /** Should not be accessed. Used for memory operations */
    protected SceneComponentState sceneComponentState = new SceneComponentState();

    public FVector2 r_Position
    {
        get { return sceneComponentState.Position; }
        // The transform's Z is kept as is, since the state tracks only X and Y.
        set { sceneComponentState.Position = value; transform.position = new Vector3(value.X, value.Y, transform.position.z); }
    }
    
    public FVector2 r_Scale
    {
        get { return sceneComponentState.Scale; }
        // Scale Z is always set to 1.
        set { sceneComponentState.Scale = value; transform.localScale = new Vector3(value.X, value.Y, 1.0f); }
    }

    public float r_ZRotation
    {
        get { return sceneComponentState.ZRotation; }
        // Rotation is only ever around Z.
        set { sceneComponentState.ZRotation = value; transform.rotation = Quaternion.Euler(0f, 0f, value); }
    }

    public bool r_IsActive
    {
        get { return sceneComponentState.IsActive; }
        set { sceneComponentState.IsActive = value; gameObject.SetActive(value); }
    }
    
    protected virtual void Awake()
    {
           // Subclasses override InitializeActorStateHolder to return a derived holder that
           // carries their extra fields.
           sceneComponentState = InitializeActorStateHolder();

        sceneComponentState.Position = transform.position;
        sceneComponentState.Scale = transform.localScale;
        sceneComponentState.ZRotation = transform.eulerAngles.z;
        sceneComponentState.IsActive = gameObject.activeSelf;
    }

    protected virtual SceneComponentState InitializeActorStateHolder()
    {
        return new SceneComponentState();
    }

    public virtual EHStateHolder SaveStateHolder()
    {
        // Returns the live holder, not a copy, so later changes show up in it.
        return sceneComponentState;
    }

    public virtual void LoadStateHolder(EHStateHolder ReloadState)
    {
        // The argument must be a SceneComponentState or a derived type; otherwise the as cast
        // yields null and the reads below fail.
        sceneComponentState = ReloadState as SceneComponentState;


        transform.position = sceneComponentState.Position;
        transform.localScale = new Vector3(sceneComponentState.Scale.X, sceneComponentState.Scale.Y, 1.0f);
        transform.rotation = Quaternion.Euler(0f, 0f, sceneComponentState.ZRotation);
        gameObject.SetActive(sceneComponentState.IsActive);
    }

    public EHGameInstance GetGameInstance()
    {
        return EHGameInstance.Instance;
    }

    public T GetGameMode<T>() where T : EHBaseGameMode
    {
        return (T)EHGameInstance.Instance.GameMode;
    }

    public T GetGameState<T>() where T : EHGameState
    {
        return (T)EHGameInstance.Instance.GameState;
    }

    public FVector2 GetLocation()
    {
        return r_Position;
    }
    public FVector2 GetScale()
    {
        return r_Scale;
    }
    public float GetRotation()
    {
        return r_ZRotation;
    }
}
