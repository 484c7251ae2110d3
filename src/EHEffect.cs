using UnityEngine;

/** Base of every gameplay effect that an EHEffectManagerComponent applies to an actor. Effects come from the spawn pool
 * and are reused, so beginning an effect resets its state. Only a Duration effect ends itself, once DurationFrames
 * have passed; the others flag themselves ready to remove */
public class EHEffect : ScriptableObject, ISerializable
{
    /** State Holder. Subclasses extend it through CreateNewEffectSaveState */
    protected EffectStateHolder EffectSaveState;

    public EEffectType EffectType { get; protected set; }
    public EStackType StackType { get; protected set; }
    protected EEffectDuration DurationType { get; set; }

    [SerializeField]
    protected int DurationFrames;

    public bool r_ReadyToRemove
    {
        get { return EffectSaveState.ReadyToRemove; }
        protected set { EffectSaveState.ReadyToRemove = value; }
    }

    public int r_FramesPassed
    {
        get { return EffectSaveState.FramesPassed; }
        protected set { EffectSaveState.FramesPassed = value; }
    }

    public EHEffectManagerComponent r_EffectManagerComponent
    {
        get { return EffectSaveState.EffectManagerComponent; }
        private set { EffectSaveState.EffectManagerComponent = value; }
    }

    protected virtual void Awake()
    {
        EffectSaveState = CreateNewEffectSaveState();
    }

    protected virtual EffectStateHolder CreateNewEffectSaveState()
    {
        return new EffectStateHolder();
    }

    public void SetDurationFrames(int Frames)
    {
        DurationFrames = Frames;
    }

    public virtual void InitializeEffect(EHEffectManagerComponent EffectManagerComponent)
    {
        r_EffectManagerComponent = EffectManagerComponent;
    }

    /** A pooled effect may have run before, so it starts over here */
    public virtual void OnBeginEffect()
    {
        r_ReadyToRemove = false;
        r_FramesPassed = 0;
    }

    public virtual void TickEffect()
    {
        r_FramesPassed++;
        if (DurationType == EEffectDuration.Duration && r_FramesPassed >= DurationFrames)
        {
            r_ReadyToRemove = true;
        }
    }

    public virtual void OnEndEffect()
    {
    }

    /** Same effect type and same kind of effect. Many effects keep the Default type, and those should not replace one another */
    public bool IsEffectSameType(EHEffect Effect)
    {
        return EffectType == Effect.EffectType && GetType() == Effect.GetType();
    }

    protected EHLocalGameMode GetLocalGameMode()
    {
        return EHGameInstance.Instance.GameMode as EHLocalGameMode;
    }

    public virtual EHStateHolder SaveStateHolder()
    {
        return EffectSaveState;
    }

    public virtual void LoadStateHolder(EHStateHolder ReloadState)
    {
        EffectSaveState = ReloadState as EffectStateHolder;
    }
}

/** Named in using lines; they hold no types yet */
namespace VeldeTra.ProjectHolo.Effects
{
}

namespace VeldeTra.ProjectHolo.Mods
{
}

namespace VeldeTra.ProjectHolo.Core.Input
{
}

namespace VeldeTra.ProjectHolo.Interaction
{
}
