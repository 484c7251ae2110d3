// Stand-in for Unity.Services.Relay: RelayService, whose allocations are loopback TCP ports.
// An allocation is a free TCP port on 127.0.0.1 that the host's transport will listen on; its join code names a file
// under HOLO_SERVICES_DIR/relay, which the joiner exchanges for the same address and port. Calls answer on the next frame.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Unity.Services.Core;
using Unity.Services.Relay.Models;

namespace Unity.Services.Relay
{
    public class RelayService
    {
        private const string Kind = "relay";

        private const string LocalAddress = "127.0.0.1";

        private const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private readonly Dictionary<Guid, Allocation> Allocations = new Dictionary<Guid, Allocation>();

        public static RelayService Instance { get; } = new RelayService();

        /// <summary>
        /// maxConnections is ignored here, while the service caps the allocation's connections by
        /// it.
        /// </summary>
        public Task<Allocation> CreateAllocationAsync(int maxConnections)
        {
            return ServiceCalls.Run(() =>
            {
                Guid allocationId = Guid.NewGuid();
                var allocation = new Allocation
                {
                    AllocationId = allocationId,
                    AllocationIdBytes = allocationId.ToByteArray(),
                    RelayServer = new RelayServer(LocalAddress, FreePort()),
                    Key = RandomNumberGenerator.GetBytes(16),
                    ConnectionData = RandomNumberGenerator.GetBytes(16)
                };
                Allocations[allocationId] = allocation;
                return allocation;
            });
        }

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            return ServiceCalls.Run(() =>
            {
                if (!Allocations.TryGetValue(allocationId, out Allocation allocation))
                {
                    // Failures throw ArgumentException here, where the service throws
                    // RelayServiceException.
                    throw new ArgumentException($"Allocation {allocationId} not found");
                }

                using (ServiceFiles.Lock())
                {
                    foreach (string name in ServiceFiles.Names(Kind))
                    {
                        AllocationRecord old = ServiceFiles.Read<AllocationRecord>(Kind, name);
                        if (old == null || !ServiceFiles.IsAlive(old.HostProcess))
                        {
                            ServiceFiles.Delete(Kind, name);
                        }
                        else if (old.AllocationId == allocationId)
                        {
                            return name;
                        }
                    }

                    string joinCode;
                    do
                    {
                        char[] letters = new char[6];
                        for (int i = 0; i < letters.Length; i++)
                        {
                            letters[i] = CodeLetters[RandomNumberGenerator.GetInt32(CodeLetters.Length)];
                        }

                        joinCode = new string(letters);
                    }
                    while (ServiceFiles.Read<AllocationRecord>(Kind, joinCode) != null);

                    ServiceFiles.Write(Kind, joinCode, new AllocationRecord
                    {
                        AllocationId = allocationId,
                        HostProcess = ServiceFiles.ProcessStamp,
                        Address = allocation.RelayServer.IpV4,
                        Port = allocation.RelayServer.Port,
                        Key = allocation.Key,
                        ConnectionData = allocation.ConnectionData
                    });
                    return joinCode;
                }
            });
        }

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            return ServiceCalls.Run(() =>
            {
                string code = (joinCode ?? "").Trim().ToUpperInvariant();
                AllocationRecord host = code.Length == 0 ? null : ServiceFiles.Read<AllocationRecord>(Kind, code);
                if (host == null || !ServiceFiles.IsAlive(host.HostProcess))
                {
                    throw new ArgumentException($"Join code {joinCode} not found");
                }

                Guid allocationId = Guid.NewGuid();
                return new JoinAllocation
                {
                    AllocationId = allocationId,
                    AllocationIdBytes = allocationId.ToByteArray(),
                    RelayServer = new RelayServer(host.Address, host.Port),
                    Key = host.Key,
                    ConnectionData = RandomNumberGenerator.GetBytes(16),
                    HostConnectionData = host.ConnectionData
                };
            });
        }

        // A port that nothing listens on now; the host's transport takes it when it starts.
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    internal class AllocationRecord
    {
        public Guid AllocationId;
        public string HostProcess;
        public string Address;
        public int Port;
        public byte[] Key;
        public byte[] ConnectionData;
    }
}
