// Stand-in for Unity.Netcode (Netcode for GameObjects): NetworkManager, the component that starts and stops a session.
using System;

namespace Unity.Netcode
{
    public class NetworkManager : UnityEngine.MonoBehaviour
    {
        private NetworkSceneManager SceneManagerInstance;

        public static NetworkManager Singleton { get; private set; }

        public bool IsHost { get; private set; }

        public NetworkSceneManager SceneManager
        {
            get
            {
                if (SceneManagerInstance == null)
                {
                    SceneManagerInstance = new NetworkSceneManager();
                }

                return SceneManagerInstance;
            }
        }

        public event Action<NetworkManager, ConnectionEventData> OnConnectionEvent;

        // The game's subclass declares its own Awake, so the singleton is taken here.
        protected virtual void OnEnable()
        {
            if (Singleton == null)
            {
                Singleton = this;
            }
        }

        public bool StartHost()
        {
            IsHost = true;
            return true;
        }

        public bool StartClient()
        {
            IsHost = false;
            return true;
        }

        public void Shutdown(bool discardMessageQueue = false)
        {
            IsHost = false;
        }
    }
}
