/*
 * Pools spawnable actors and effects in queues keyed by prefab name. A spawn reuses a queued
 * instance when one exists and instantiates one otherwise. Spawned actors are detached from the
 * manager and positioned, and despawned ones are reparented under it and queued again.
 * SaveStateHolder copies each queue into new dictionaries on one holder object, and
 * LoadStateHolder makes those dictionaries the live pools, so pool contents roll back with other
 * saved state. InitializeSpawnPool must run before the first save, because saving writes into the
 * holder it creates.
 */
using System.Collections.Generic;
using System.Linq;
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.Collections;
using UnityEngine;

public class EHSpawnPoolManager : MonoBehaviour, ISerializable
{
    private class SpawnPoolStateHolder : EHStateHolder
    {
        public Dictionary<string, EHQueue<EHSpawnableActor>> SpawnPoolDictionary;
        public Dictionary<string, EHQueue<EHEffect>> SpawnPoolEffectDictionary;
    }

    /// <summary>
    /// Created by InitializeSpawnPool and returned by every save, with its dictionaries replaced
    /// each time rather than a new holder allocated.
    /// </summary>
    private SpawnPoolStateHolder spawnPoolStateHolder;

    private Dictionary<string, EHQueue<EHSpawnableActor>> r_SpawnPoolDictionary = new Dictionary<string, EHQueue<EHSpawnableActor>>();
    private Dictionary<string, EHQueue<EHEffect>> r_SpawnPoolEffectDictionary = new Dictionary<string, EHQueue<EHEffect>>();
    List<FEffectData> SpawnedEffects;

    public void InitializeSpawnPool()
    {
        spawnPoolStateHolder = new SpawnPoolStateHolder
        {
            SpawnPoolDictionary = new Dictionary<string, EHQueue<EHSpawnableActor>>(),
            SpawnPoolEffectDictionary = new Dictionary<string, EHQueue<EHEffect>>()
        };
        
    }

    /// <summary>
    /// Spawns an object of type T into the world using the pooling system. In order for spawn to work correctly T needs
    /// to inherit from EHSpawnableActor class. The prefab name is how we find our correct spawn pool. If the pool has
    /// an available object we reuse it, otherwise a new one is created.
    /// </summary>
    public T SpawnObject<T>(EHSpawnableActor Prefab, FVector2 Position, EHActor Owner = null) where T : EHSpawnableActor
    {
        if (Prefab == null)
        {
            Debug.LogWarning("Prefab was null");
            return null;
        }

        // Instances are looked up only by the prefab's name, so prefabs sharing a name share one
        // queue.
        var SpawnedActor = GetNextAvailablePooledObject(Prefab, Owner);
        // Pooled and new instances sit under the manager's transform, so they are detached before
        // the simulation position is set.
        SpawnedActor.transform.SetParent(null);
        SpawnedActor.r_Position = Position;

        SpawnedActor.OnSpawned();
        // The cast throws if the instance is not a T.
        return (T)SpawnedActor;
    }

    public void DespawnObject(EHSpawnableActor InstanceObj)
    {
        if (InstanceObj == null)
        {
            Debug.LogWarning("Our spawnable object was null");
            return;
        }

        InstanceObj.transform.SetParent(transform);
        //Return our object back to our spawn pool
        if (r_SpawnPoolDictionary.TryGetValue(InstanceObj.name, out var DespawnQueue))
        {
            DespawnQueue.Enqueue(InstanceObj);
        }

        InstanceObj.OnDespawned();
    }
    

    private EHSpawnableActor GetNextAvailablePooledObject(EHSpawnableActor Prefab, EHActor Owner)
    {
        if (r_SpawnPoolDictionary.TryGetValue(Prefab.name, out var PoolQueue) && PoolQueue.Size > 0)
        {
            var Instance = PoolQueue.Dequeue();
            Instance.SetOwner(Owner);
            return Instance;    
        }

        return CreateObject(Prefab, Owner);
    }

    private EHSpawnableActor CreateObject(EHSpawnableActor Prefab, EHActor Owner)
    {
        //If our dictionary doesnt contain key for our spawnpool object we need to add it 
        if (!r_SpawnPoolDictionary.ContainsKey(Prefab.name))
        {
            // Creating the queue here means a later despawn of this instance finds a pool under
            // its name.
            r_SpawnPoolDictionary.Add(Prefab.name, new EHQueue<EHSpawnableActor>());
        }

        var ActorInstance = EHGameInstance.InstantiateActor(Prefab, FVector2.Zero, Owner);
        if (ActorInstance != null)
        {
            ActorInstance.transform.position = Vector3.zero;
            ActorInstance.transform.parent = transform;
        }
        else
        {
            Debug.LogWarning("New Object was spawned in an null from Prefab: " + Prefab);
        }

        ActorInstance.name = Prefab.name;
        return ActorInstance;
    }

    private EHEffect CreateEffect(EHEffect EffectPrefab)
    {
        if (!r_SpawnPoolEffectDictionary.ContainsKey(EffectPrefab.name))
        {
            r_SpawnPoolEffectDictionary.Add(EffectPrefab.name, new EHQueue<EHEffect>());
        }

        // Only newly instantiated effects are registered with the game mode; reused ones were
        // registered when first made.
        var Effect = Instantiate(EffectPrefab);
        if (Effect)
        {
            Effect.name = EffectPrefab.name;
            //save and load states adding serialized objects
            (EHGameInstance.Instance.GameMode as EHLocalGameMode).AddSerializable(Effect);
        }
        else
        {
            Debug.LogWarning("Invalid Effect Created");
        }

        return Effect;
    }

    private EHEffect GetNextAvailablePoolEffect(EHEffect EffectPrefab)
    {
        if (r_SpawnPoolEffectDictionary.TryGetValue(EffectPrefab.name, out var PoolQueue) && PoolQueue.Size > 0)
        {
            return PoolQueue.Dequeue();
        }

        return CreateEffect(EffectPrefab);
    }

    public T SpawnEffect<T>(T EffectPrefab) where T : EHEffect
    {
        if (!EffectPrefab) {
            Debug.LogError("Invalid Effect Prefab Passed In");
            return null;
        }

        return GetNextAvailablePoolEffect(EffectPrefab) as T;
    }

    public void DespawnEffect(EHEffect EffectInstance)
    {
        if (!EffectInstance)
        {
            Debug.LogError("Invalid Effect Trying to be Despawned");
            return;
        }

        // Unlike actors, despawned effects are only queued, with no reparenting or despawn
        // callback.
        if (r_SpawnPoolEffectDictionary.TryGetValue(EffectInstance.name, out var DespawnQueue))
        {
            DespawnQueue.Enqueue(EffectInstance);    
        }
    }

    /// <summary>
    /// Each queue is copied through Copy into fresh dictionaries; the holder returned is the same
    /// object on every call.
    /// </summary>
    public EHStateHolder SaveStateHolder()
    {
        var spawnPoolDictionary = new Dictionary<string, EHQueue<EHSpawnableActor>>();
        var spawnPoolEffectDictionary = new Dictionary<string, EHQueue<EHEffect>>();
        
        // Copy our dictionaries
        foreach (var poolPair in r_SpawnPoolDictionary)
        {
            spawnPoolDictionary.Add(poolPair.Key, poolPair.Value.Copy());
        }
        
        foreach (var poolPair in r_SpawnPoolEffectDictionary)
        {
            spawnPoolEffectDictionary.Add(poolPair.Key, poolPair.Value.Copy());
        }

        spawnPoolStateHolder.SpawnPoolDictionary = spawnPoolDictionary;
        spawnPoolStateHolder.SpawnPoolEffectDictionary = spawnPoolEffectDictionary;
        
        return spawnPoolStateHolder;
    }

    public void LoadStateHolder(EHStateHolder ReloadState)
    {
        // The loaded dictionaries become the live pools by reference, so later spawns and despawns
        // change the queues held by that holder.
        spawnPoolStateHolder = ReloadState as SpawnPoolStateHolder;

        r_SpawnPoolDictionary = spawnPoolStateHolder.SpawnPoolDictionary;
        r_SpawnPoolEffectDictionary = spawnPoolStateHolder.SpawnPoolEffectDictionary;
    }
}
