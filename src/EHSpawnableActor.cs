/*
 * An actor handled by the spawn pool. OnSpawned and OnDespawned change the active flag and raise
 * OnActorEnabled only when the state actually changes, so repeated calls do nothing. DespawnMe
 * hands the actor back to the pool.
 */
using VeldeTra.ProjectHolo.Core;
using VeldeTra.ProjectHolo.Effects;
using UnityEngine;

public class EHSpawnableActor : EHActor
{
    /** Should ignore this for now */
    protected override void AddHitboxComponent()
    {
    }

    public virtual void OnSpawned()
    {
        if (r_IsActive)
        {
            return;
        }
        r_IsActive = true;
        OnActorEnabled?.Invoke(r_IsActive);
    }

    public virtual void OnDespawned()
    {
        if (!r_IsActive)
        {
            return;
        }
        
        r_IsActive = false;
        OnActorEnabled?.Invoke(r_IsActive);
    }

    public void DespawnMe()
    {
        EHGameInstance.Instance.SpawnPoolManager.DespawnObject(this);
    }
}
