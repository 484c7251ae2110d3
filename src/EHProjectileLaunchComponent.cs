/*
 * Spawns one projectile of the chosen prefab at every active launch point, each sent along that
 * point's right vector. The vector is mirrored when the owning object is flipped by a negative X
 * scale.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;

public class EHProjectileLaunchComponent : EHActorComponent
{
    [Tooltip("All valid projectiles that the character launch")]
    [SerializeField]
    private EHBaseProjectile[] ValidProjectilePrefabs = new EHBaseProjectile[1];

    [Tooltip("Transforms that will drive the launch position and angle of our projectiles")]
    public Transform[] LaunchPointTransforms;

    public void OnLaunchProjectile(int ProjectileIndex = 0)
    {
        // Out-of-range indices log a warning and launch nothing.
        if (ProjectileIndex < 0 || ProjectileIndex >= ValidProjectilePrefabs.Length)
        {
            Debug.LogWarning("Invalid Projectile Index");
            return;
        }
        
        foreach(Transform LaunchPoint in LaunchPointTransforms)
        {
            // Only points whose own activeSelf is true fire, so toggling child objects chooses
            // which points launch.
            if (LaunchPoint.gameObject.activeSelf)
            {
                // Only world X and Y are used; Z is dropped.
                FVector2 spawnLocation = new FVector2() { X = LaunchPoint.position.x, Y = LaunchPoint.position.y };

                // Launch Direction = Scale.x * LaunchPointRightDirection
                FVector2 launchDirection = new FVector2()
                {
                    X = Mathf.Sign(this.transform.localScale.x) * LaunchPoint.right.x,
                    Y = Mathf.Sign(this.transform.localScale.x) * LaunchPoint.right.y
                };

                // Pass data into projectiles
                EHBaseProjectile newProjectile = AssociatedActor.SpawnActor(ValidProjectilePrefabs[ProjectileIndex], spawnLocation);
                // For example, a local scale X of -1 and a right vector of (1, 0) launch along
                // (-1, 0); Mathf.Sign returns 1 for a zero scale.
                newProjectile.OnLaunchProjectile(launchDirection);
            }
        }
    }
}
