/*
 * Game mode for networked play that records rollback state: every object it spawns has its
 * ISerializable components registered with a serialization manager, and reload and clear calls are
 * passed through to that manager. It also subscribes to network connection events, which it only
 * logs.
 */
using Unity.Netcode;
using UnityEngine;

namespace VeldeTra.ProjectHolo.Network
{
    public class EHNetworkedGameMode : EHLocalGameMode
    {
        public EHBaseController ControllerPrefab;

        private EHNetworkedGameState NetworkedGameState;

        EHGameSerializationManager SerializationManager;

        private byte CachedPlayerId;

        protected override void Awake()
        {
            base.Awake();
            // OnDestroy removes this handler, checking first that the singleton still exists.
            NetworkManager.Singleton.OnConnectionEvent += OnConnectionEvent;
        }

        private void OnDestroy()
        {
            if (NetworkManager.Singleton)
            {
                NetworkManager.Singleton.OnConnectionEvent -= OnConnectionEvent;
            }
        }

        /// <summary>
        /// Loads the snapshot saved at that frame and drops objects spawned at or after it.
        /// </summary>
        public void ReloadStateAtFrame(int FrameToReload)
        {
            SerializationManager.ReloadSavedGameStateAtFrame(FrameToReload);
        }

        public void ClearStatesAtFrame(int FrameToClear)
        {
            SerializationManager.ClearStatesAtFrame(FrameToClear);
        }

        public override void InitializeGameMode(FWorldSettings WorldSettings)
        {
            base.InitializeGameMode(WorldSettings);

            // Created here, so InstantiateObject must not run before InitializeGameMode.
            SerializationManager = new EHGameSerializationManager();
            SerializationManager.Initialize();
        }

        /// <summary>
        /// Empty override: the base PauseGame is not called.
        /// </summary>
        public override void PauseGame(int PlayerNum)
        {
        }

        public override T InstantiateObject<T>(T Actor, FVector2 Position)
        {
            T ReturnActor = base.InstantiateObject(Actor, Position);

            //Get all of our serializable objects and add it to our serialization manager
            var SerializableList = ReturnActor.GetComponentsInChildren<ISerializable>();

            foreach (var Serializable in SerializableList)
            {
                // Tagging each with the spawn frame lets a later reload to that frame or earlier
                // remove it from the snapshot list.
                SerializationManager.AddSerializable(GameState.r_CurrentFrame, Serializable);
            }

            return ReturnActor;
        }

        private void OnConnectionEvent(NetworkManager networkManager, ConnectionEventData connectionData)
        {
            switch (connectionData.EventType)
            {
                case ConnectionEvent.ClientConnected:
                {
                    Debug.Log("Client Connected");
                    break;
                }
                case ConnectionEvent.ClientDisconnected:
                {
                    Debug.Log("Client Disconnected");
                    break;
                }
                case ConnectionEvent.PeerConnected:
                {
                    Debug.Log("Peer Connected");
                    break;
                }
                case ConnectionEvent.PeerDisconnected:
                {
                    Debug.Log("Peer Disconnected");
                    break;
                }
            }
        }
    }
}
