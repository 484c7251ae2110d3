/*
 * Defines symmetric horizontal arena bounds and the spawn data for each region. Start tells the
 * game mode that the background world is ready. Spawn data is looked up by region, with the two
 * character points optionally swapped.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;

public class EHGameWorld : MonoBehaviour
{
    public float BoundsSize = 10.0f;
    /// <summary>
    /// With BoundsSize 10, the arena runs from -10 to 10.
    /// </summary>
    public float MinBounds
    {
        get
        {
            return -BoundsSize;
        }
    }

    public float MaxBounds
    {
        get
        {
            return BoundsSize;
        }
    }

    public FSpawnPointData[] SpawnRegionData;
    public void Start()
    {
        if(EHGameInstance.Instance.GameMode)
        {
            EHGameInstance.Instance.GameMode.OnBackgroundWorldReady();
        }
    }

    public FSpawnPointData GetSpawnPointDataByRegion(ESpawnRegion SpawnRegion = ESpawnRegion.Center, bool IsFlipped = false)
    {
        // The enum's numeric value indexes SpawnRegionData, so the array needs an entry at each
        // region's value.
        int Region = (int)SpawnRegion;
        FSpawnPointData SpawnPointData = SpawnRegionData[Region];
        if(IsFlipped)
        {
            // Replaces the points with a new two-element array, so [A, B] becomes [B, A] and any
            // points after index 1 are dropped.
            SpawnPointData.CharacterSpawnPoints = new EHSpawnPoint[]
            {
                SpawnPointData.CharacterSpawnPoints[1],
                SpawnPointData.CharacterSpawnPoints[0],
            };
        }
        return SpawnPointData;
    }

    private void OnDrawGizmos()
    {
        // Draws the floor across the bounds, then 5-unit vertical posts at each edge.
        EHDebug.DrawLine((FVector2.Left * BoundsSize), (FVector2.Right * BoundsSize));

        FVector2 Location = FVector2.Left * BoundsSize;
        EHDebug.DrawLine(Location, Location + FVector2.Up * 5);

        Location = (FVector2.Right * BoundsSize);
        EHDebug.DrawLine(Location, Location + FVector2.Up * 5);
    }
}
