/*
 * Camera actor that frames all player characters. Start collects the characters possessed by the
 * game state's player controllers, and each TickCamera call lerps the actor toward the center of
 * their bounding box plus an offset. Zoom scales every associated camera's orthographic size from
 * the first camera's starting size. Zoom, local offset and the enabled flag live in
 * FollowCameraState, which doubles as the actor's state holder for save and reload.
 */
using System;
using System.Collections.Generic;
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.UI;
using Screen = UnityEngine.Device.Screen;

public class EHFollowCamera : EHActor
{
    [SerializeField]
    [Range(0f, 1f)]
    private float CameraFollowSpeed = 1f;

    [SerializeField]
    private FVector2 CameraOffset;

    [SerializeField]
    private List<Camera> AssociatedCameras;

    [SerializeField]
    private Transform cameraContainer;

    [SerializeField]
    private EHCameraShakeEffect DefaultCameraShakeEffect;

    private Camera CachedMainCamera;
    private float DefaultOrthographicSize;

    private FollowCameraState followCameraState;
    private float ZOffset;
    
    private List<EHPlayableCharacter> CachedCharacterList = new List<EHPlayableCharacter>();
    



    public float r_ZoomValue
    {
        get { return followCameraState.ZoomValue; }
        set
        {
            followCameraState.ZoomValue = value;
            foreach( Camera cam in AssociatedCameras)
            {
                // A zoom of 2 on a default size of 5 gives every camera an orthographic size of
                // 10.
                cam.orthographicSize = DefaultOrthographicSize * value;
            }
        }
    }

    public bool r_IsEnabled
    {
        get { return followCameraState.IsEnabled; }
        set
        {
            followCameraState.IsEnabled = value;
            enabled = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The cast relies on actorStateHolder being the FollowCameraState returned by
        // InitializeActorStateHolder.
        followCameraState = (FollowCameraState)actorStateHolder;

        followCameraState.ZoomValue = 1f;
        followCameraState.IsEnabled = true;

        // AssociatedCameras must hold at least one camera, and its starting size is the reference
        // for zoom. The starting Z is kept because the saved position only carries X and Y.
        CachedMainCamera = AssociatedCameras[0];
        DefaultOrthographicSize = CachedMainCamera.orthographicSize;
        ZOffset = transform.position.z;

    }

    public void Start()
    {
        foreach (var character in EHGameInstance.Instance.GameState.PlayerControllers)
        {
            CachedCharacterList.Add(character.PossessedCharacter);
        }

    }

    protected override EHSceneComponent.SceneComponentState InitializeActorStateHolder()
    {
        return new FollowCameraState();
    }

    public void TickCamera()
    {
        UpdatePosition();
    }
    
    private void UpdatePosition()
    {
        // The box starts at the first character with zero size, so the list must not be empty. Its
        // center is the midpoint of the extremes: characters at x -2 and 4 give 1.
        var bounds = new Bounds(CachedCharacterList[0].r_Position, Vector3.zero);
        foreach (var character in CachedCharacterList)
        {
            bounds.Encapsulate(character.r_Position);
        }

        var cameraCenter = new FVector2(bounds.center.x, bounds.center.y) + CameraOffset;
        // The follow speed is the lerp fraction per tick: 1 snaps to the target, and 0.5 moving
        // from 0 toward 1 gives 0.5 and then 0.75.
        r_Position = FVector2.Lerp(r_Position,cameraCenter,CameraFollowSpeed);
    }
    

    public override EHStateHolder SaveStateHolder()
    {
        return followCameraState;
    }

    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);

        followCameraState = (FollowCameraState)ReloadState;
        transform.position = new Vector3(followCameraState.Position.X, followCameraState.Position.Y, ZOffset);
        // Going through the properties reapplies the camera sizes and the component's enabled
        // flag, not just the stored values.
        r_ZoomValue = followCameraState.ZoomValue;
        cameraContainer.localPosition = followCameraState.LocalCameraOffset;
        r_IsEnabled = followCameraState.IsEnabled;
    }
    
    
    public void SetLocalCameraOffset(FVector2 LocalOffset)
    {
        followCameraState.LocalCameraOffset = LocalOffset;
        cameraContainer.localPosition = followCameraState.LocalCameraOffset;
    }

    #region Effects
    protected class FollowCameraState : ActorStateHolder
    {
        public float ZoomValue;
        public FVector2 LocalCameraOffset;
        public bool IsEnabled;
    }

    public void StartCameraShake()
    {
        var CameraShakeFX = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(DefaultCameraShakeEffect);
        EffectManagerComponent.ApplyEffect(CameraShakeFX);
    }

    public void StartCameraShake(EHCameraShakeEffect CameraShakePrefab)
    {
        var CameraShakeFX = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect(CameraShakePrefab);
        EffectManagerComponent.ApplyEffect(CameraShakeFX);
    }
    #endregion
    
    public void SetCameraBackgroundColor(Color BackgroundColor)
    {
        CachedMainCamera.backgroundColor = BackgroundColor;
    }
}
