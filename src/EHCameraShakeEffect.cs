/*
 * A duration effect that jitters the follow camera. Each tick it picks a random offset inside a
 * square of half-width the remaining intensity and passes it to the camera. When the effect ends, it
 * recenters the camera to a zero offset. The remaining intensity and the camera reference live in
 * the state holder, so they roll back along with the saved state.
 */
using UnityEngine;
using VeldeTra.ProjectHolo;

[CreateAssetMenu(fileName = "CameraShake", menuName = "GameplayEffects/CameraShake", order = 0)]
public class EHCameraShakeEffect : EHEffect
{ 
    [SerializeField] private float ShakeIntensity;
    
    [SerializeField] private float CameraShakeDecay;
    
    #region StateHolder
    private class CameraShakeStateHolder : EffectStateHolder
    {
        public float RealShakeIntensity;
        public EHFollowCamera CameraActor;
    }
    
    private float r_RealShakeIntensity
    {
        get => cameraShakeStateHolder.RealShakeIntensity;
        set => cameraShakeStateHolder.RealShakeIntensity = value;
    }    
    
    private EHFollowCamera r_CameraActor
    {
        get => cameraShakeStateHolder.CameraActor;
        set => cameraShakeStateHolder.CameraActor = value;
    }
    
    protected override EffectStateHolder CreateNewEffectSaveState()
    {
        return new CameraShakeStateHolder();
    }
    
    private CameraShakeStateHolder cameraShakeStateHolder;
    #endregion

    protected override void Awake()
    {
        base.Awake();
        // This is the typed view of EffectSaveState that all the r_ properties read and write
        // through, so it must be set before any of them is used.
        cameraShakeStateHolder = EffectSaveState as CameraShakeStateHolder;
    }

    public override void OnBeginEffect()
    {
        base.OnBeginEffect();
        r_RealShakeIntensity = ShakeIntensity;
    }
    
    public override void InitializeEffect(EHEffectManagerComponent EffectManagerComponent)
    {
        base.InitializeEffect(EffectManagerComponent);
        DurationType = EEffectDuration.Duration;
        // The cast requires the manager's associated actor to be an EHFollowCamera; any other
        // actor type throws InvalidCastException.
        r_CameraActor = (EHFollowCamera)EffectManagerComponent.GetAssociatedActor();
        EffectType = EEffectType.CameraShake;
    }
    
    public override void TickEffect()
    {
        base.TickEffect();
        // Each axis is drawn independently from [-1, 1]. For example, X=0.5 and Y=-1 with
        // a remaining intensity of 0.2 give an offset of (0.1, -0.2).
        float X = Random.Range(-1f, 1f);
        float Y = Random.Range(-1f, 1f);
        
        var RandomVector = new FVector2(X, Y);
        var DesiredOffset = RandomVector * r_RealShakeIntensity;
        
        // The intensity drops by CameraShakeDecay per second of scaled time. For example, a decay
        // of 6 at scale 1 removes 0.1 per tick.
        r_RealShakeIntensity -= EHTime.DeltaTime * CameraShakeDecay;
        
        r_CameraActor.SetLocalCameraOffset(DesiredOffset);
    }

    public override void OnEndEffect()
    {
        base.OnEndEffect();
        r_CameraActor.SetLocalCameraOffset(FVector2.Zero);
    }

    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);
        // Swapping in the reloaded holder makes the later r_ reads return the restored values.
        cameraShakeStateHolder = ReloadState as CameraShakeStateHolder;
    }
}
