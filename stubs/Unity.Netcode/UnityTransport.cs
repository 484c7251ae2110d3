// Stand-in for Unity.Netcode (Netcode for GameObjects): UnityTransport, the transport component that holds the Relay endpoint.
namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : UnityEngine.MonoBehaviour
    {
        internal string RelayAddress { get; private set; }

        internal ushort RelayPort { get; private set; }

        internal byte[] AllocationIdBytes { get; private set; }

        internal byte[] Key { get; private set; }

        internal byte[] ConnectionData { get; private set; }

        internal byte[] HostConnectionData { get; private set; }

        internal bool IsSecure { get; private set; }

        public void SetHostRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] key, byte[] connectionData, bool isSecure = false)
        {
            SetClientRelayData(ipAddress, port, allocationIdBytes, key, connectionData, connectionData, isSecure);
        }

        public void SetClientRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] key, byte[] connectionData, byte[] hostConnectionData, bool isSecure = false)
        {
            RelayAddress = ipAddress;
            RelayPort = port;
            AllocationIdBytes = allocationIdBytes;
            Key = key;
            ConnectionData = connectionData;
            HostConnectionData = hostConnectionData;
            IsSecure = isSecure;
        }

        public void Shutdown()
        {
        }
    }
}
