/*
 * A one-shot effect that applies a hit freeze to this effect's manager component. The freeze lasts
 * for the parry end clip plus extra frames. The effect optionally shakes the camera, then marks
 * itself for removal within the same begin call.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VeldeTra.ProjectHolo
{
    [CreateAssetMenu(fileName = "ParryEffect", menuName = "GameplayEffects/ParryEffect", order = 1)]
    public class EHParryEffect : EHEffect
    {
        [SerializeField] private AnimationClip ParryEndClip = null;
        [SerializeField] private EHCameraShakeEffect CameraShakeEffect = null;
        [SerializeField] private int FramesToFreezeOpponent;

        public override void OnBeginEffect()
        {
            base.OnBeginEffect();

            // Converts clip seconds into fixed ticks: 0.5 s at 1/60 s gives 30 frames, and
            // FramesToFreezeOpponent of 10 makes a 40-frame freeze.
            int AnimationClipFrameCount = Mathf.RoundToInt(ParryEndClip.length / EHTime.FixedDeltaTime);

            EHLocalGameMode CachedLocalGameMode = GetLocalGameMode();

            EHHitFreezeEffect hitFreezeEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHHitFreezeEffect>(CachedLocalGameMode.DefaultHitFreezEffect);
            hitFreezeEffect.SetDurationFrames(AnimationClipFrameCount + FramesToFreezeOpponent);
            r_EffectManagerComponent.ApplyEffect(hitFreezeEffect);

            // The shake is skipped unless both a shake asset and a local game mode exist.
            if (CameraShakeEffect && CachedLocalGameMode)
            {
                CachedLocalGameMode.MainGameCamera.StartCameraShake(CameraShakeEffect);
            }

            r_ReadyToRemove = true;
        }
    }
}
