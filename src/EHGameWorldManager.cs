/*
 * Exposes the spawn pool and world time managers, which the game instance copies.
 */
using UnityEngine;

public class EHGameWorldManager : MonoBehaviour
{
	public EHSpawnPoolManager SpawnPoolManager;
	public EHWorldTimeManager WorldTimeManager;
}
