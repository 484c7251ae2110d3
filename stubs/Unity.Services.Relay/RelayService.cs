// Stand-in for Unity.Services.Relay: RelayService, keeping the allocations this process made in memory, by join code.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Relay.Models;

namespace Unity.Services.Relay
{
    public class RelayService
    {
        private const string LocalAddress = "127.0.0.1";

        private readonly Dictionary<Guid, Allocation> Allocations = new Dictionary<Guid, Allocation>();
        private readonly Dictionary<string, Allocation> AllocationsByJoinCode = new Dictionary<string, Allocation>();

        public static RelayService Instance { get; } = new RelayService();

        public Task<Allocation> CreateAllocationAsync(int maxConnections)
        {
            Guid allocationId = Guid.NewGuid();
            var allocation = new Allocation
            {
                AllocationId = allocationId,
                AllocationIdBytes = allocationId.ToByteArray(),
                RelayServer = new RelayServer(LocalAddress, 0),
                Key = new byte[0],
                ConnectionData = allocationId.ToByteArray()
            };
            Allocations[allocationId] = allocation;
            return Task.FromResult(allocation);
        }

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            if (!Allocations.TryGetValue(allocationId, out Allocation allocation))
            {
                throw new ArgumentException($"Allocation {allocationId} not found");
            }

            string joinCode = allocationId.ToString("N");
            AllocationsByJoinCode[joinCode] = allocation;
            return Task.FromResult(joinCode);
        }

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            if (joinCode == null || !AllocationsByJoinCode.TryGetValue(joinCode, out Allocation hostAllocation))
            {
                throw new ArgumentException($"Join code {joinCode} not found");
            }

            Guid allocationId = Guid.NewGuid();
            var joinAllocation = new JoinAllocation
            {
                AllocationId = allocationId,
                AllocationIdBytes = allocationId.ToByteArray(),
                RelayServer = hostAllocation.RelayServer,
                Key = hostAllocation.Key,
                ConnectionData = allocationId.ToByteArray(),
                HostConnectionData = hostAllocation.ConnectionData
            };
            return Task.FromResult(joinAllocation);
        }
    }
}
