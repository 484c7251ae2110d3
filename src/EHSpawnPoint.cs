/*
 * Spawn marker holding a player controller id and facing, drawn as an editor flag.
 */
using UnityEngine;
using Unity.Netcode;

public class EHSpawnPoint : MonoBehaviour
{
    public int PlayerControllerId;

    public bool IsFacingLeft;

    private void OnDrawGizmos()
    {
        EHDebug.DebugDrawFlag(transform.position, IsFacingLeft);
    }
}
