/*
 * Launches the owning actor at a fixed velocity mirrored to its facing, then ends on the first
 * state change its state machine reports. InitializeEffect caches the state machine and physics in
 * a state holder, so the references survive save and reload. OnBeginEffect subscribes to the state
 * machine's change delegate and OnEndEffect unsubscribes, so the two calls must stay paired.
 */
using UnityEngine;
using VeldeTra.ProjectHolo;

[CreateAssetMenu(fileName = "KiaraFireUpperCut", menuName = "GameplayEffects/KiaraFireUpperCut", order = 1)]
public class EHKiaraChargeUppercut : EHEffect
{
    [SerializeField]
    private FVector2 DefaultLaunchSpeed;
    [SerializeField]
    private AnimationCurve VerticalSpeedCurve;

    private KiaraChargeUppercutStateHolder kiaraChargeUppercutStateHolder;
    private EHStateMachine r_CachedActorStateMachine { get => kiaraChargeUppercutStateHolder.CachedActorStateMachine;
        set => kiaraChargeUppercutStateHolder.CachedActorStateMachine = value;
    }
    private EHPhysics2D r_CachedActorPhysics {
        get => kiaraChargeUppercutStateHolder.CachedActorPhysics;
        set => kiaraChargeUppercutStateHolder.CachedActorPhysics = value;
    }

    private class KiaraChargeUppercutStateHolder : EffectStateHolder
    {
        public EHStateMachine CachedActorStateMachine;
        public EHPhysics2D CachedActorPhysics;
    }
    protected override void Awake()
    {
        base.Awake();
        kiaraChargeUppercutStateHolder = EffectSaveState as KiaraChargeUppercutStateHolder;
    }

    protected override EffectStateHolder CreateNewEffectSaveState()
    {
        return new KiaraChargeUppercutStateHolder();
    }

    public override void InitializeEffect(EHEffectManagerComponent EffectManagerComponent)
    {
        base.InitializeEffect(EffectManagerComponent);
        r_CachedActorStateMachine = EffectManagerComponent.GetAssociatedActor().ActorStateMachine;
        r_CachedActorPhysics = EffectManagerComponent.GetAssociatedActor().ActorPhysics;
    }

    public override void OnBeginEffect()
    {
        base.OnBeginEffect();
        r_CachedActorStateMachine.OnStateChangedDel += OnStateChangedEvent;
        // Only the horizontal speed follows facing. Example: DefaultLaunchSpeed (4, 10) with a
        // negative X scale gives a velocity of (-4, 10).
        float Direction = Mathf.Sign(r_CachedActorPhysics.GetActorLocalScale().X);
        r_CachedActorPhysics.r_Velocity = new FVector2(Direction * DefaultLaunchSpeed.X, DefaultLaunchSpeed.Y);
    }

    public override void OnEndEffect()
    {
        base.OnEndEffect();
        // Removing the same method group added in OnBeginEffect stops later state changes from
        // reaching this finished effect.
        r_CachedActorStateMachine.OnStateChangedDel -= OnStateChangedEvent;
        // After this, OnBeginEffect can run again only once InitializeEffect or a reloaded holder
        // supplies the state machine.
        r_CachedActorStateMachine = null;
    }

    /// <summary>
    /// The state id is ignored; any reported change ends the effect.
    /// </summary>
    private void OnStateChangedEvent(int StateId)
    {
        r_ReadyToRemove = true;
    }

    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);
        kiaraChargeUppercutStateHolder = ReloadState as KiaraChargeUppercutStateHolder;
    }
}
