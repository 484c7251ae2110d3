/*
 * Moves this object to the main game camera's position every frame and keeps its own x or y for
 * each locked axis. Start disables the component when no camera is found, so Update only runs with
 * a target.
 */
using UnityEngine;

public class EHParticleCameraFollow : MonoBehaviour
{
    [System.Flags]
    private enum EFollowConstraints
    {
        /// <summary>
        /// Both flags can be set, which leaves only z following the camera.
        /// </summary>
        LockVertical = 1 << 0,
        LockHorizontal = 1 << 1,
    }

    [SerializeField]
    EFollowConstraints FollowConstraints;

    Transform CameraFollowTransform;

    void Start()
    {
        
        if(EHGameInstance.Instance)
        {
            // A direct cast throws if the game mode is not an EHLocalGameMode.
            EHLocalGameMode LocalGameMode = (EHLocalGameMode)EHGameInstance.Instance.GameMode;

            CameraFollowTransform = LocalGameMode.MainGameCamera.transform;
        }
        
        enabled = CameraFollowTransform != null;
    }

    void Update()
    {
        Vector3 Position = CameraFollowTransform.position;

        if ((FollowConstraints & EFollowConstraints.LockVertical) != 0)
        {
            Position.y = transform.position.y;
        }

        if ((FollowConstraints & EFollowConstraints.LockHorizontal) != 0)
        {
            Position.x = transform.position.x;
        }
        
        transform.position = Position;
    }
}
