/*
 * Base Unity component for a game mode: empty virtual lifecycle hooks for subclasses to override,
 * a shortcut to the shared game state, and a spawn helper.
 */
using UnityEngine;

namespace VeldeTra.ProjectHolo.Core
{
    public class EHBaseGameMode : MonoBehaviour
    {
        protected EHGameState GameState
        {
            get { return EHGameInstance.Instance.GameState; }
        }


        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void FixedUpdate()
        {
        }

        public virtual void InitializeGameMode(FWorldSettings WorldSettings)
        {
        }

        /// <summary>
        /// Spawns a copy of the prefab at the 2D position with no rotation, keeping the prefab's
        /// own Z value.
        /// </summary>
        public virtual T InstantiateObject<T>(T Actor, FVector2 Position) where T : MonoBehaviour
        {
            return Instantiate(Actor, new Vector3(Position.X, Position.Y, Actor.transform.position.z),
                Quaternion.identity);
        }

        public virtual void OnBackgroundWorldReady()
        {
        }
    }
}
