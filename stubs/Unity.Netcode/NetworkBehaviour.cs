// Stand-in for Unity.Netcode (Netcode for GameObjects): NetworkBehaviour, the base of networked components.
namespace Unity.Netcode
{
    public abstract class NetworkBehaviour : UnityEngine.MonoBehaviour
    {
        public bool IsLocalPlayer { get; internal set; }

        public bool IsOwner { get; internal set; }

        public bool IsHost
        {
            get
            {
                return NetworkManager.Singleton != null && NetworkManager.Singleton.IsHost;
            }
        }

        public virtual void OnNetworkSpawn()
        {
        }
    }
}
