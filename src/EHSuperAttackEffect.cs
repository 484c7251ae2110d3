/*
 * Plays the cinematic for a super move. It freezes every other spawned actor and moves the follow
 * camera in to zoom on the user over FramesForIntro ticks. It then spawns the super effect and an
 * optional projectile, and moves the camera back over FramesForEndIntro ticks before flagging
 * removal. The phase, the frame counter and the camera's original position and zoom live in a
 * state holder, so a reload resumes the cinematic mid-way. InitializeEffect caches the camera and
 * cinematic UI and must precede OnBeginEffect; OnEndEffect re-enables the camera, restores its
 * zoom and unfreezes actors.
 */
using System.Collections.Generic;
using UnityEngine;
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.UI;

[CreateAssetMenu(menuName = "GameplayEffects/SuperAttack", fileName = "SuperAttack", order = 1)]
public class EHSuperAttackEffect : EHEffect
{
    /// <summary>
    /// Phases run in declared order; Complete only flags removal.
    /// </summary>
    enum ESuperAttackStates
    {
        Intro, EndIntro, Complete
    }

    [SerializeField]
    private int FramesForIntro;
    [SerializeField]
    private int FramesForEndIntro;

    [SerializeField]
    private EHHitFX SuperFX;
    [SerializeField]
    private FVector2 FXSpawnPoint;

    [SerializeField]
    private float MaxZoomSize = 0.6f;

    [SerializeField]
    private FVector2 CameraOffset;
    [SerializeField]
    private AnimationCurve ZoomInCurve;

    [SerializeField]
    private AnimationCurve ZoomOutCurve;

    [SerializeField]
    private EHBaseProjectile ProjectileToLaunch;

    /// <summary>
    /// Kept outside the state holder; InitializeEffect fetches it again from the game HUD.
    /// </summary>
    private EHCinematicUI CinematicUI;
    private SuperAttackStateHolder superAttackStateHolder;
    private float r_CachedZoomSize
    {
        get => superAttackStateHolder.CachedZoomSize;
        set => superAttackStateHolder.CachedZoomSize = value;
    }
    private FVector2 r_CachedCameraPosition
    {
        get => superAttackStateHolder.CachedCameraPosition;
        set => superAttackStateHolder.CachedCameraPosition = value;
    }
    private ESuperAttackStates r_CurrentState
        {
        get => superAttackStateHolder.CurrentState;
        set => superAttackStateHolder.CurrentState = value;
    }
    private int r_TimeThatHasPassed
        {
        get => superAttackStateHolder.TimeThatPassed;
        set => superAttackStateHolder.TimeThatPassed = value;
    }

    /// <summary>
    /// The list of spawned actors taken at start; it is copied into the holder on save and restored
    /// from it on load.
    /// </summary>
    private List<EHActor> r_ActorsToFreeze;

    private EHFollowCamera r_CachedCamera {
        get => superAttackStateHolder.CachedCamera;
        set => superAttackStateHolder.CachedCamera = value;
    }
    private EHPlayableCharacter r_CachedActorTarget {
        get => superAttackStateHolder.CachedActorTarget;
        set => superAttackStateHolder.CachedActorTarget = value;
    }

    private class SuperAttackStateHolder : EffectStateHolder
    {
        public float CachedZoomSize;
        public FVector2 CachedCameraPosition;
        public ESuperAttackStates CurrentState;
        public int TimeThatPassed;
        public List<EHActor> ActorsToFreeze;
        public EHPlayableCharacter CachedActorTarget;
        public EHFollowCamera CachedCamera;
    }
    protected override void Awake()
    {
        base.Awake();
        // Set in Awake rather than InitializeEffect, so the effect reports the Super type from
        // creation on.
        EffectType = EEffectType.Super;
        superAttackStateHolder = EffectSaveState as SuperAttackStateHolder;
    }

    public override void InitializeEffect(EHEffectManagerComponent EffectManagerComponent)
    {
        base.InitializeEffect(EffectManagerComponent);
        EHLocalGameMode GameMode = GetLocalGameMode();
        r_CachedCamera = GameMode.MainGameCamera;
        CinematicUI = ((EHGameHUD)EHGameInstance.Instance.GameHUD).GetCinematicUI();
    }

    public override void OnBeginEffect()
    {
        base.OnBeginEffect();
        r_TimeThatHasPassed = 0;
        EHLocalGameMode LocalGame = (EHLocalGameMode)EHGameInstance.Instance.GameMode;

        r_CurrentState = ESuperAttackStates.Intro;

        // A disabled follow camera gets no Update calls from Unity, so only this effect moves it;
        // the cached position and zoom are the targets for zooming back out.
        r_CachedCamera.enabled = false;
        r_CachedCameraPosition = r_CachedCamera.r_Position;
        r_CachedZoomSize = r_CachedCamera.r_ZoomValue;

        r_CachedActorTarget = (EHPlayableCharacter)(r_EffectManagerComponent.GetAssociatedActor());

        r_ActorsToFreeze = LocalGame.GetAllSpawnedActors();
        CinematicUI.SetState(EHCinematicUI.ECinematicState.Intro);

        // Only the user keeps its time scale; every other actor in the list gets 0.
        foreach (var Actor in r_ActorsToFreeze)
        {
            if(Actor != r_CachedActorTarget)
            {
                Actor.SetActorTimeScale(0);
            }
        }
    }

    public override void OnEndEffect()
    {
        base.OnEndEffect();
        r_CachedCamera.enabled = true;
        r_CachedCamera.r_ZoomValue = r_CachedZoomSize;

        foreach (var Actor in r_ActorsToFreeze)
        {
            // An actor is unfrozen only if it still exists and has no hit-freeze effect; those in
            // hit freeze stay at scale 0. The user passes the same test and is also set to 1.
            if(Actor && (!Actor.EffectManagerComponent || 
                !Actor.EffectManagerComponent.GetFirstEffectOfType(EEffectType.HitFreeze)))
                { 
                    Actor.SetActorTimeScale(1);
            }
        }
    }

    public override void TickEffect()
    {
        base.TickEffect();
        // These defaults are never used, because Complete returns before the interpolation.
        AnimationCurve CurveToUse = null;
        FVector2 StartingPosition = FVector2.Zero;
        FVector2 EndingPosition = FVector2.Zero;
        float StartingZoom = 0;
        float EndingZoom = 0;
        int FramesToUse = 0;

        switch (r_CurrentState)
        {
            case ESuperAttackStates.Intro:
            {
                CurveToUse = ZoomInCurve;
                StartingPosition = r_CachedCameraPosition;
                // The end point is read from the actor on every tick, so the camera tracks it if
                // it moves.
                EndingPosition = r_CachedActorTarget.r_Position + CameraOffset;
                StartingZoom = r_CachedZoomSize;
                EndingZoom = MaxZoomSize;
                FramesToUse = FramesForIntro;

                // The switch happens on the tick where the counter has reached FramesForIntro,
                // after the intro values were chosen, so that tick still draws the fully zoomed
                // pose. Example: with 30 frames, intro ticks read counter 0 to 30, and EndIntro
                // then starts at 0.
                if(r_TimeThatHasPassed >= FramesForIntro)
                {
                    r_CurrentState = ESuperAttackStates.EndIntro;
                    CinematicUI.SetState(EHCinematicUI.ECinematicState.Outro);
                    // The X offset is mirrored by facing. Example: position (2, 0), FXSpawnPoint
                    // (1, 0.5) and a negative scale give (1, 0.5).
                    FVector2 SpawnPoint = r_CachedActorTarget.r_Position + new FVector2(Mathf.Sign(r_CachedActorTarget.r_Scale.X) * FXSpawnPoint.X, FXSpawnPoint.Y);

                    EHHitFX SpawnedFX = r_CachedActorTarget.SpawnActor<EHHitFX>(SuperFX, SpawnPoint);
                    SpawnedFX.StartHitFX(EHitFXType.SuperEffect, false);

                    if(ProjectileToLaunch)
                    {
                        EHBaseProjectile ProjectileLaunched = r_CachedActorTarget.SpawnActor<EHBaseProjectile>(ProjectileToLaunch, r_CachedActorTarget.r_Position);
                        // The owner is set before launch so the projectile knows who fired it when
                        // OnLaunchProjectile runs.
                        ProjectileLaunched.SetOwner(r_CachedActorTarget);
                        ProjectileLaunched.OnLaunchProjectile(FVector2.Zero);
                    }
                }
                break;
            }
            case ESuperAttackStates.EndIntro:
            {
                CurveToUse = ZoomOutCurve;

                StartingPosition = r_CachedActorTarget.r_Position + CameraOffset;
                EndingPosition = r_CachedCameraPosition;

                StartingZoom = MaxZoomSize;
                EndingZoom = r_CachedZoomSize;

                FramesToUse = FramesForEndIntro;

                if(r_TimeThatHasPassed >= FramesForEndIntro)
                {
                    r_CurrentState = ESuperAttackStates.Complete;
                }

                break;
            }
            case ESuperAttackStates.Complete:
            {
                r_ReadyToRemove = true;
                return;
            }
        }
        // Progress is the counter over the phase length, passed through the curve. Example:
        // counter 15 of 30 evaluates the curve at 0.5.
        float TimeRatio = CurveToUse.Evaluate((float)r_TimeThatHasPassed / FramesToUse);
        // Vector2.Lerp and Mathf.Lerp clamp their factor to 0..1, so curve values outside that
        // range do not overshoot.
        FVector2 NextPosition = Vector2.Lerp(StartingPosition, EndingPosition, TimeRatio);
        float NextZoomValue = Mathf.Lerp(StartingZoom, EndingZoom, TimeRatio);

        r_CachedCamera.r_Position = NextPosition;
        r_CachedCamera.r_ZoomValue = NextZoomValue;

        // The counter resets when a phase reaches its length, so the next phase starts from 0.
        if (r_TimeThatHasPassed >= FramesToUse)
        {
            r_TimeThatHasPassed = 0;
        }

        else
        {
            r_TimeThatHasPassed++;
        }

        CinematicUI.UpdateCinematic();
    }

    protected override EffectStateHolder CreateNewEffectSaveState()
    {
        return new SuperAttackStateHolder();
    }

    public override EHStateHolder SaveStateHolder()
    {
        // A separate copy, so the saved holder does not share the list object used by the running
        // effect.
        superAttackStateHolder.ActorsToFreeze = new List<EHActor>(r_ActorsToFreeze);
        return base.SaveStateHolder();
    }

    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);
        superAttackStateHolder = ReloadState as SuperAttackStateHolder;
        // Restores the freeze list so that an OnEndEffect after a reload unfreezes the same
        // actors.
        r_ActorsToFreeze = superAttackStateHolder.ActorsToFreeze;
    }
}
