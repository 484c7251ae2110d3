/*
 * While active, zeroes the owner's velocity and multiplies its gravity scale by
 * AdjustedGravityScale. The original value is stored in the state holder and written back in
 * OnEndEffect. Example: gravity 2.0 with the default 0.5 runs at 1.0 and returns to 2.0.
 */
using UnityEngine;
using VeldeTra.ProjectHolo;

[CreateAssetMenu(fileName = "GuraTridentEffect", menuName = "GameplayEffects/Gura/GuraTridentEffect", order = 1)]
public class EHTridentHoldEffect : EHEffect
{
    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("GravityScale")]
    private float AdjustedGravityScale = 0.5f;

    private TridentEffectStateHolder tridentEffectStateHolder;

    private float r_OriginalGravityValue { get => tridentEffectStateHolder.OriginalGravityValue;
        set => tridentEffectStateHolder.OriginalGravityValue = value;
    }

    private class TridentEffectStateHolder : EffectStateHolder
    {
        public float OriginalGravityValue;
    }

    protected override EffectStateHolder CreateNewEffectSaveState()
    {
        return new TridentEffectStateHolder();
    }

    protected override void Awake()
    {
        base.Awake();
        tridentEffectStateHolder = EffectSaveState as TridentEffectStateHolder;
    }

    public override void InitializeEffect(EHEffectManagerComponent EffectManagerComponent)
    {
        base.InitializeEffect(EffectManagerComponent);
        // Set on every initialize, tagging the effect by type and giving it a timed duration.
        EffectType = EEffectType.GuraTridentHold;
        DurationType = EEffectDuration.Duration;
    }

    public override void OnBeginEffect()
    {
        base.OnBeginEffect();
        EHPhysics2D OwningActorPhysics = r_EffectManagerComponent.GetAssociatedActor().ActorPhysics;

        // Without physics nothing changes, and OnEndEffect likewise skips the restore.
        if(OwningActorPhysics != null)
        {
            OwningActorPhysics.r_Velocity = new FVector2(0, 0);
            r_OriginalGravityValue = OwningActorPhysics.r_GravityScale;
            OwningActorPhysics.r_GravityScale = (r_OriginalGravityValue * AdjustedGravityScale);
        }
    }

    public override void OnEndEffect()
    {
        EHPhysics2D OwningActorPhysics = r_EffectManagerComponent.GetAssociatedActor().ActorPhysics;

        if (OwningActorPhysics != null)
        {
            // The stored value is written back as it is, so any other gravity change made during
            // the effect is overwritten.
            OwningActorPhysics.r_GravityScale = r_OriginalGravityValue;
        }
    }

    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);

        // Repoints r_OriginalGravityValue at the restored holder, so the value restored at the end
        // is the one that was saved.
        tridentEffectStateHolder = ReloadState as TridentEffectStateHolder;
    }
}
