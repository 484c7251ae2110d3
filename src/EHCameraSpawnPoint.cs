/*
 * Marker that names which follow camera type to spawn.
 */
using UnityEngine;
using Unity.Netcode;

public class EHCameraSpawnPoint : MonoBehaviour
{
    public EHFollowCamera CameraTypeToSpawn;
}
