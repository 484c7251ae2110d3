/*
 * An effect asset that spawns a row of fire pillars marching away in front of the EHKiara actor.
 * OnBeginEffect fixes the facing direction and the first spawn position, starts a camera shake,
 * and spawns the first pillar. Each TickEffect counts frames and spawns another pillar every
 * DelayFramesBetweenFire frames, SpacingBetweenFire further along. After FirePillarCount pillars
 * the effect flags itself for removal. Every value that changes at runtime lives in the state
 * holder, so saving and reloading the holder restores progress part-way through the effect.
 */
using UnityEngine;

namespace VeldeTra.ProjectHolo
{
    [CreateAssetMenu(fileName = "KiaraFireBreath", menuName = "GameplayEffects/KiaraFireBreath", order = 1)]
    public class EHKiaraSuperFireBreath : EHEffect
    {
        /// <summary>
        /// Everything that changes while the effect runs lives here instead of in fields, so a
        /// reloaded holder resumes the effect mid-sequence.
        /// </summary>
        private class KiaraSuperFireBreathStateHolder : EffectStateHolder
        {
            public int TotalFramesSinceLastSpawn;
            public int CurrentPillarCount;
            public float PositionOfLastSpawn;
            public float DirectionOfAttack;
            public EHKiara CachedKiara;
        }

        [SerializeField] private float DefaultOffset;
        [SerializeField] private float SpacingBetweenFire;
        [SerializeField] private int FirePillarCount;
        [SerializeField] private int DelayFramesBetweenFire;
        [SerializeField] private EHCameraShakeEffect CameraShakeEffect = null;
        [SerializeField] private EHKiaraFirePillar FirePillarPrefab = null;

        private KiaraSuperFireBreathStateHolder kiaraSuperStateHolder;
        /// <summary>
        /// These r_ properties read and write the current holder, so it must be set by Awake or
        /// LoadStateHolder before any of them is used.
        /// </summary>
        private int r_TotalFramesSinceLastSpawn { get { return kiaraSuperStateHolder.TotalFramesSinceLastSpawn; } set { kiaraSuperStateHolder.TotalFramesSinceLastSpawn = value; } }
        private int r_CurrentPillarCount { get { return kiaraSuperStateHolder.CurrentPillarCount; } set { kiaraSuperStateHolder.CurrentPillarCount = value; } }
        private float r_PositionOfLastSpawn { get { return kiaraSuperStateHolder.PositionOfLastSpawn; } set { kiaraSuperStateHolder.PositionOfLastSpawn = value; } }
        private float r_DirectionOfAttack { get { return kiaraSuperStateHolder.DirectionOfAttack; } set { kiaraSuperStateHolder.DirectionOfAttack = value; } }
        private EHKiara r_CachedKiaraActor { get { return kiaraSuperStateHolder.CachedKiara; } set { kiaraSuperStateHolder.CachedKiara = value; } }

        public override void InitializeEffect(EHEffectManagerComponent EffectManagerComponent)
        {
            base.InitializeEffect(EffectManagerComponent);
            // The cast gives null for an actor that isn't EHKiara, and OnBeginEffect uses the
            // result without checking.
            r_CachedKiaraActor = EffectManagerComponent.GetAssociatedActor() as EHKiara;
        }

        protected override EffectStateHolder CreateNewEffectSaveState()
        {
            return new KiaraSuperFireBreathStateHolder();
        }

        protected override void Awake()
        {
            base.Awake();
            // The cast only succeeds if EffectSaveState was created through
            // CreateNewEffectSaveState above.
            kiaraSuperStateHolder = EffectSaveState as KiaraSuperFireBreathStateHolder;
        }

        public override void OnBeginEffect()
        {
            base.OnBeginEffect();

            // Mathf.Sign returns 1 for zero or positive and -1 for negative; an actor at X=3 with
            // scale -1 and DefaultOffset 2 gets its first pillar at X=1.
            r_DirectionOfAttack = Mathf.Sign(r_CachedKiaraActor.r_Scale.X);
            r_PositionOfLastSpawn = r_CachedKiaraActor.r_Position.X;
            r_PositionOfLastSpawn += r_DirectionOfAttack * DefaultOffset;
            r_CurrentPillarCount = 0;
            ((EHLocalGameMode)EHGameInstance.Instance.GameMode).MainGameCamera.StartCameraShake(CameraShakeEffect);
            SpawnFirePillar();
        }

        public override void TickEffect()
        {
            base.TickEffect();

            // With a delay of 5, pillars appear at begin, then 5 ticks later, then 5 ticks after
            // that; a delay of 1 or less spawns one every tick.
            r_TotalFramesSinceLastSpawn++;
            if (r_TotalFramesSinceLastSpawn >= DelayFramesBetweenFire)
            {
                SpawnFirePillar();
            }
        }

        private void SpawnFirePillar()
        {
            r_CurrentPillarCount++;
            r_TotalFramesSinceLastSpawn = 0;

            // Every pillar is spawned at Y=0, whatever the actor's height.
            EHKiaraFirePillar instantiatedPillar = r_CachedKiaraActor.SpawnActor<EHKiaraFirePillar>(FirePillarPrefab,
                new FVector2(r_PositionOfLastSpawn, 0));

            // Keeps the prefab's X scale magnitude but gives it the sign of the attack direction,
            // so pillars face the same way as the actor.
            instantiatedPillar.r_Scale = new FVector2(r_DirectionOfAttack * Mathf.Abs(instantiatedPillar.r_Scale.X), instantiatedPillar.r_Scale.Y);

            // Continuing the example above, with spacing 2 facing left, pillars land at X=1, -1,
            // -3.
            r_PositionOfLastSpawn += r_DirectionOfAttack * SpacingBetweenFire;

            // With FirePillarCount at 1 or less, the pillar spawned in OnBeginEffect already ends
            // the effect.
            if (r_CurrentPillarCount >= FirePillarCount)
            {
                r_ReadyToRemove = true;
            }
        }

        public override void LoadStateHolder(EHStateHolder ReloadState)
        {
            base.LoadStateHolder(ReloadState);
            // Repoints the r_ properties at the reloaded holder so counters and position continue
            // from the saved values.
            kiaraSuperStateHolder = ReloadState as KiaraSuperFireBreathStateHolder;
        }
    }
}
