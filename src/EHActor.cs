using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.Events;

/** Base of every actor in a match: characters, projectiles, hit effects and the camera. Caches the actor components
 * that live beside it, and keeps its time scale and owner in its state holder so they roll back with it */
public class EHActor : EHSceneComponent
{
    /** State Holder. Adds the actor's own time scale and the actor that spawned it */
    protected class ActorStateHolder : SceneComponentState
    {
        public float ActorTimeScale = 1.0f;
        public EHActor Owner;
    }

    protected ActorStateHolder actorStateHolder;

    /** Invoked by subclasses whenever the actor is enabled or disabled, so it is a field rather than an event */
    public UnityAction<bool> OnActorEnabled;

    /** Frame of the game state at which this actor was created */
    public int FrameCreated { get; private set; }

    public EHStateMachine ActorStateMachine { get; private set; }
    public EHPhysics2D ActorPhysics { get; private set; }
    public SpriteRenderer SpriteComponent { get; private set; }
    public EHEffectManagerComponent EffectManagerComponent { get; private set; }
    public EHDamageableComponent DamageComponent { get; private set; }
    public EHAudioActorComponent AudioActorComponent { get; private set; }

    private EHHitboxComponent CachedHitboxComponent;

    /** Fetched on first use, because components such as EHAttackComponent read it in their own Awake */
    public EHHitboxComponent HitboxComponent
    {
        get
        {
            if (CachedHitboxComponent == null)
            {
                CachedHitboxComponent = GetComponent<EHHitboxComponent>();
            }
            return CachedHitboxComponent;
        }
    }

    public float r_ActorTimeScale
    {
        get { return actorStateHolder.ActorTimeScale; }
        private set { actorStateHolder.ActorTimeScale = value; }
    }

    /** Delta time of this actor. A time scale of 0 freezes its physics and animation */
    public float ActorDeltaTime => EHTime.DeltaTime * r_ActorTimeScale;

    public MonoBehaviour BaseBehaviour => this;

    protected override void Awake()
    {
        base.Awake();
        actorStateHolder = (ActorStateHolder)sceneComponentState;

        ActorStateMachine = GetComponent<EHStateMachine>();
        ActorPhysics = GetComponent<EHPhysics2D>();
        SpriteComponent = GetComponentInChildren<SpriteRenderer>();
        EffectManagerComponent = GetComponent<EHEffectManagerComponent>();
        DamageComponent = GetComponent<EHDamageableComponent>();
        AudioActorComponent = GetComponent<EHAudioActorComponent>();

        if (EHGameInstance.Instance.GameState)
        {
            FrameCreated = EHGameInstance.Instance.GameState.r_CurrentFrame;
        }

        AddHitboxComponent();
    }

    protected override SceneComponentState InitializeActorStateHolder()
    {
        return new ActorStateHolder();
    }

    /** Registers our hitbox component with the hitbox manager, so our hitboxes and hurtboxes take part in collisions */
    protected virtual void AddHitboxComponent()
    {
        EHGameInstance.Instance.HitboxManager.AddHitboxComponent(HitboxComponent);
    }

    public void SetActorTimeScale(float ActorTimeScale)
    {
        r_ActorTimeScale = ActorTimeScale;
    }

    /** The actor that spawned us, or ourselves when nobody did */
    public EHActor GetOwner()
    {
        return actorStateHolder.Owner ? actorStateHolder.Owner : this;
    }

    public virtual void SetOwner(EHActor OwningActor)
    {
        actorStateHolder.Owner = OwningActor;
    }

    /** Spawns an actor through the spawn pool with us as its owner. Returns null when the prefab is null */
    public T SpawnActor<T>(T Prefab, FVector2 Position) where T : EHSpawnableActor
    {
        return EHGameInstance.Instance.SpawnPoolManager.SpawnObject<T>(Prefab, Position, this);
    }

    /** Direction our attacks push toward: the sign of the direction we are facing */
    public virtual float GetActorAttackDirection()
    {
        return Mathf.Sign(r_Scale.X);
    }

    /** Animation Notify */
    public void OnPlayAudioById(string AudioId)
    {
        AudioActorComponent.PlayAudioClipById(AudioId);
    }

    /** Animation Notify */
    public void OnPlayAudio(EHAudioSoundFX AudioFX)
    {
        AudioActorComponent.PlayAudioClip(AudioFX);
    }

    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);
        actorStateHolder = ReloadState as ActorStateHolder;
    }
}
