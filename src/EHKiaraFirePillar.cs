/*
 * A projectile that adds a "burn" sound to the base spawn behaviour.
 */
using UnityEngine;
using VeldeTra.ProjectHolo;

public class EHKiaraFirePillar : EHBaseProjectile
{
    public override void OnSpawned() 
    {
        base.OnSpawned();

        AudioActorComponent.PlayAudioClipById("burn");
    }
}
