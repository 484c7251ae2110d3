// Stand-in for Unity.Services.Relay: the Unity.Services.Relay.Models data classes (Allocation, JoinAllocation, RelayServer).
using System;

namespace Unity.Services.Relay.Models
{
    public class RelayServer
    {
        public RelayServer(string ipV4, int port)
        {
            IpV4 = ipV4;
            Port = port;
        }

        public string IpV4 { get; }

        public int Port { get; }
    }

    /// <summary>
    /// The service's Allocation also has ServerEndpoints and Region; only RelayServer is given
    /// here.
    /// </summary>
    public class Allocation
    {
        public Guid AllocationId { get; set; }

        public byte[] AllocationIdBytes { get; set; }

        public RelayServer RelayServer { get; set; }

        public byte[] Key { get; set; }

        public byte[] ConnectionData { get; set; }
    }

    public class JoinAllocation
    {
        public Guid AllocationId { get; set; }

        public byte[] AllocationIdBytes { get; set; }

        public RelayServer RelayServer { get; set; }

        public byte[] Key { get; set; }

        public byte[] ConnectionData { get; set; }

        public byte[] HostConnectionData { get; set; }
    }
}
