/*
 * Spawns a row of tentacle projectiles in front of the owning actor, one after another along its
 * facing direction, and flags itself for removal when the last one spawns. Progress is kept in a
 * nested state holder that the r_ properties read and write, so swapping the holder on reload
 * restores every value at once. InitializeEffect must run before OnBeginEffect, which sets the
 * count, direction and first offset. TickEffect then counts frames down and calls
 * SpawnTentacleProjectile each time the countdown reaches zero.
 */
using UnityEngine;
using VeldeTra.ProjectHolo;

[CreateAssetMenu(fileName = "InaTentacleEffect", menuName = "GameplayEffects/InaTentacleEffects", order = 1)]
public class EHInaTentacleEffect : EHEffect
{
    [SerializeField]
    private int DefaultTentacleCount = 1;
    [SerializeField]
    private EHBaseProjectile InaTentaclePrefab;
    [SerializeField]
    private int DefaultFrameDelay;
    [SerializeField]
    private int DelayBetweenTentacles;
    [SerializeField]
    private float DefaultSpawnOffset;
    [SerializeField]
    private float OffsetBetweenTentacles;
    /// <summary>
    /// Set to EffectSaveState in Awake and to the reloaded holder in LoadStateHolder; every r_
    /// property goes through it, so it must be set before any of them is used.
    /// </summary>
    private InaTentacleStateHolder inaTentacleStateHolder;

    /// <summary>
    /// Holds only the values that change during a run; the tuning values stay in the serialized
    /// fields.
    /// </summary>
    private class InaTentacleStateHolder : EffectStateHolder
    {
        public int CurrentTentacleCount;
        public int CurrentTimeRemaining;
        public float CachedDirection;
        public float CurrentOffset;
        public EHActor CachedInaActor;
    }

    private int r_CurrentTentacleCount {
        get => inaTentacleStateHolder.CurrentTentacleCount;
        set => inaTentacleStateHolder.CurrentTentacleCount = value;
    }
    private int r_CurrentTimeRemaining {
        get => inaTentacleStateHolder.CurrentTimeRemaining;
        set => inaTentacleStateHolder.CurrentTimeRemaining = value;
    }
    private float r_CachedDirection {
        get => inaTentacleStateHolder.CachedDirection;
        set => inaTentacleStateHolder.CachedDirection = value;
    }
    private float r_CurrentOffset {
        get => inaTentacleStateHolder.CurrentOffset;
        set => inaTentacleStateHolder.CurrentOffset = value;
    }
    private EHActor r_CachedInaCharacter
    {
        get => inaTentacleStateHolder.CachedInaActor;
        set => inaTentacleStateHolder.CachedInaActor = value;
    }

    protected override EffectStateHolder CreateNewEffectSaveState()
    {
        return new InaTentacleStateHolder();
    }

    protected override void Awake()
    {
        base.Awake();
        // The `as` cast gives null if the base stored a holder of another type; this relies on
        // CreateNewEffectSaveState having built it.
        inaTentacleStateHolder = EffectSaveState as InaTentacleStateHolder;
    }

    public override void InitializeEffect(EHEffectManagerComponent EffectManagerComponent)
    {
        base.InitializeEffect(EffectManagerComponent);
        r_CachedInaCharacter = EffectManagerComponent.GetAssociatedActor();
    }

    public override void OnBeginEffect()
    {
        base.OnBeginEffect();
        r_CurrentTentacleCount = 0;
        // Mathf.Sign gives 1 for zero or positive scale and -1 for negative, so a mirrored actor
        // spawns tentacles to its left.
        r_CachedDirection = Mathf.Sign(r_CachedInaCharacter.r_Scale.X);

        // Example: an actor at X 3 facing left with DefaultSpawnOffset 2 gives a first offset of
        // 1.
        r_CurrentOffset = r_CachedInaCharacter.r_Position.X + (r_CachedDirection * DefaultSpawnOffset);

        // With no delay the first tentacle appears at once; the next countdown then comes from
        // DelayBetweenTentacles.
        if(DefaultFrameDelay <= 0)
        {
            SpawnTentacleProjectile();
        }

        else
        {
            r_CurrentTimeRemaining = DefaultFrameDelay;
        }
    }

    public override void TickEffect()
    {
        base.TickEffect();

        // The check runs before the decrement, so spawns driven by ticks come
        // DelayBetweenTentacles ticks apart (delay 3: spawn, then again three ticks later). A
        // delay of zero or less gives one spawn per tick.
        if(r_CurrentTimeRemaining <= 0)
        {
            SpawnTentacleProjectile();
        }

        r_CurrentTimeRemaining--;
    }

    private void SpawnTentacleProjectile()
    {
        r_CurrentTentacleCount++;

        // The count is raised first, so with DefaultTentacleCount 3 the third call sets the flag
        // and still spawns that third tentacle; a count of 0 or 1 sets it on the first spawn.
        if(r_CurrentTentacleCount >= DefaultTentacleCount)
        {
            r_ReadyToRemove = true;
        }

        // Only X follows the actor; every tentacle spawns at Y 0.
        r_CachedInaCharacter.SpawnActor<EHBaseProjectile>(InaTentaclePrefab, new FVector2(r_CurrentOffset, 0));
        // Example: offset 1 facing left with OffsetBetweenTentacles 1.5 puts the next tentacle at
        // -0.5.
        r_CurrentOffset += (OffsetBetweenTentacles * r_CachedDirection);
        r_CurrentTimeRemaining = DelayBetweenTentacles;
    }

    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);
        // Repoints the r_ properties at the restored values.
        inaTentacleStateHolder = ReloadState as InaTentacleStateHolder;
    }

}
