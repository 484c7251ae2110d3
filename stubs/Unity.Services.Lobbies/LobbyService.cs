// Stand-in for Unity.Services.Lobbies: LobbyService, with lobbies shared between processes through files.
// Each lobby is a file under HOLO_SERVICES_DIR/lobbies; a lobby whose host process has ended is dropped. Calls answer on
// the next frame.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Lobbies
{
    public class LobbyService
    {
        internal const string Kind = "lobbies";

        public static LobbyService Instance { get; } = new LobbyService();

        public Task<QueryResponse> QueryLobbiesAsync(QueryLobbiesOptions options)
        {
            return ServiceCalls.Run(() =>
            {
                string playerId = AuthenticationService.Instance.RequirePlayerId();
                int count = options != null && options.Count > 0 ? options.Count : int.MaxValue;
                var records = new List<LobbyRecord>();
                using (ServiceFiles.Lock())
                {
                    foreach (string id in ServiceFiles.Names(Kind))
                    {
                        LobbyRecord record = ServiceFiles.Read<LobbyRecord>(Kind, id);
                        if (record != null && !ServiceFiles.IsAlive(record.HostProcess))
                        {
                            ServiceFiles.Delete(Kind, id);
                        }
                        else if (record != null && MatchesFilters(record, options?.Filters))
                        {
                            records.Add(record);
                        }
                    }
                }

                records.Sort((a, b) => a.Created.CompareTo(b.Created));
                var response = new QueryResponse();
                for (int i = 0; i < records.Count && i < count; i++)
                {
                    response.Results.Add(records[i].ToLobby(playerId));
                }

                return response;
            });
        }

        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options)
        {
            return ServiceCalls.Run(() =>
            {
                string playerId = AuthenticationService.Instance.RequirePlayerId();
                var record = new LobbyRecord
                {
                    Id = Guid.NewGuid().ToString("N"),
                    Name = lobbyName,
                    HostId = playerId,
                    HostProcess = ServiceFiles.ProcessStamp,
                    MaxPlayers = maxPlayers,
                    Created = DateTime.UtcNow.Ticks
                };
                record.PlayerIds.Add(playerId);
                if (options?.Data != null)
                {
                    foreach (KeyValuePair<string, DataObject> entry in options.Data)
                    {
                        record.Data[entry.Key] = new LobbyDataRecord
                        {
                            Value = entry.Value.Value,
                            Visibility = entry.Value.Visibility,
                            Index = entry.Value.Index
                        };
                    }
                }

                using (ServiceFiles.Lock())
                {
                    ServiceFiles.Write(Kind, record.Id, record);
                }

                return record.ToLobby(playerId);
            });
        }

        // The joining player's data in the options is not kept: nothing reads a lobby's player data back.
        public Task<Lobby> JoinLobbyByIdAsync(string lobbyId, JoinLobbyByIdOptions options = null)
        {
            return Change(lobbyId, (record, playerId) =>
            {
                if (record.PlayerIds.Contains(playerId))
                {
                    return;
                }

                if (record.IsLocked || record.PlayerIds.Count >= record.MaxPlayers)
                {
                    throw new InvalidOperationException($"Lobby {lobbyId} is locked or full");
                }

                record.PlayerIds.Add(playerId);
            });
        }

        public Task<Lobby> GetLobbyAsync(string lobbyId)
        {
            return Change(lobbyId, null);
        }

        /// <summary>
        /// Only the lock flag can change here, while the service's update options also cover name,
        /// size, privacy, host and data.
        /// </summary>
        public Task<Lobby> UpdateLobbyAsync(string lobbyId, UpdateLobbyOptions options)
        {
            return Change(lobbyId, (record, playerId) =>
            {
                if (record.HostId != playerId)
                {
                    throw new InvalidOperationException("Only the host can update lobby " + lobbyId);
                }

                if (options?.IsLocked != null)
                {
                    record.IsLocked = options.IsLocked.Value;
                }
            });
        }

        public Task<ILobbyEvents> SubscribeToLobbyEventsAsync(string lobbyId, LobbyEventCallbacks callbacks)
        {
            return ServiceCalls.Run(() =>
            {
                AuthenticationService.Instance.RequirePlayerId();
                LobbyRecord record = ServiceFiles.Read<LobbyRecord>(Kind, lobbyId);
                if (record == null)
                {
                    throw new InvalidOperationException($"Lobby {lobbyId} not found");
                }

                return (ILobbyEvents)LobbyEvents.Subscribe(record, callbacks);
            });
        }

        /// <summary>
        /// The ping only checks that the lobby exists and the caller is signed in. A lobby here
        /// goes when a query finds its host process ended or on DeleteLobbyAsync, not on missed
        /// pings, whereas the service marks a lobby inactive when heartbeats stop.
        /// </summary>
        public Task SendHeartbeatPingAsync(string lobbyId)
        {
            return Change(lobbyId, null);
        }

        public Task DeleteLobbyAsync(string lobbyId)
        {
            return ServiceCalls.Run(() =>
            {
                string playerId = AuthenticationService.Instance.RequirePlayerId();
                using (ServiceFiles.Lock())
                {
                    LobbyRecord record = ServiceFiles.Read<LobbyRecord>(Kind, lobbyId);
                    if (record == null)
                    {
                        throw new InvalidOperationException($"Lobby {lobbyId} not found");
                    }

                    if (record.HostId != playerId)
                    {
                        throw new InvalidOperationException("Only the host can delete lobby " + lobbyId);
                    }

                    ServiceFiles.Delete(Kind, lobbyId);
                }
            });
        }

        public Task RemovePlayerAsync(string lobbyId, string playerId)
        {
            return Change(lobbyId, (record, callerId) =>
            {
                if (callerId != playerId && record.HostId != callerId)
                {
                    throw new InvalidOperationException("Only the host can remove another player");
                }

                record.PlayerIds.Remove(playerId);
            });
        }

        // Reads the lobby under the lock, applies the change (none: only read) and writes it back with a new version.
        private static Task<Lobby> Change(string lobbyId, Action<LobbyRecord, string> change)
        {
            return ServiceCalls.Run(() =>
            {
                string playerId = AuthenticationService.Instance.RequirePlayerId();
                using (ServiceFiles.Lock())
                {
                    LobbyRecord record = lobbyId == null ? null : ServiceFiles.Read<LobbyRecord>(Kind, lobbyId);
                    if (record == null)
                    {
                        // Errors here are InvalidOperationException, while the service throws
                        // LobbyServiceException with a reason, so catch blocks for that type do
                        // not see them.
                        throw new InvalidOperationException($"Lobby {lobbyId} not found");
                    }

                    if (change != null)
                    {
                        change(record, playerId);
                        record.Version++;
                        ServiceFiles.Write(Kind, record.Id, record);
                    }

                    return record.ToLobby(playerId);
                }
            });
        }

        private static bool MatchesFilters(LobbyRecord record, List<QueryFilter> filters)
        {
            if (filters == null)
            {
                return true;
            }

            foreach (QueryFilter filter in filters)
            {
                string fieldValue;
                switch (filter.Field)
                {
                    case QueryFilter.FieldOptions.AvailableSlots:
                        fieldValue = (record.MaxPlayers - record.PlayerIds.Count).ToString();
                        break;
                    case QueryFilter.FieldOptions.IsLocked:
                        fieldValue = record.IsLocked ? "1" : "0";
                        break;
                    default:
                        fieldValue = null;
                        foreach (LobbyDataRecord data in record.Data.Values)
                        {
                            if (data.Index == DataObject.IndexOptions.S1)
                            {
                                fieldValue = data.Value;
                            }
                        }

                        break;
                }

                bool matches = filter.Op == QueryFilter.OpOptions.EQ
                    ? fieldValue == filter.Value
                    : int.TryParse(fieldValue, out int number) && int.TryParse(filter.Value, out int limit) && number > limit;
                if (!matches)
                {
                    return false;
                }
            }

            return true;
        }
    }

    // A lobby as its file holds it.
    internal class LobbyRecord
    {
        public string Id;
        public string Name;
        public string HostId;
        public string HostProcess;
        public int MaxPlayers;
        public bool IsLocked;
        public long Created;
        public int Version;
        public List<string> PlayerIds = new List<string>();
        public Dictionary<string, LobbyDataRecord> Data = new Dictionary<string, LobbyDataRecord>();

        // Member data is shown to the lobby's players only, as the service does.
        public Lobby ToLobby(string playerId)
        {
            bool member = PlayerIds.Contains(playerId);
            var lobby = new Lobby
            {
                Id = Id,
                HostId = HostId,
                MaxPlayers = MaxPlayers,
                IsLocked = IsLocked
            };
            foreach (string id in PlayerIds)
            {
                lobby.Players.Add(new Player { Id = id });
            }

            foreach (KeyValuePair<string, LobbyDataRecord> entry in Data)
            {
                LobbyDataRecord data = entry.Value;
                if (data.Visibility == DataObject.VisibilityOptions.Public || member)
                {
                    lobby.Data[entry.Key] = data.Index.HasValue
                        ? new DataObject(data.Visibility, data.Value, data.Index.Value)
                        : new DataObject(data.Visibility, data.Value);
                }
            }

            return lobby;
        }
    }

    internal class LobbyDataRecord
    {
        public string Value;
        public DataObject.VisibilityOptions Visibility;
        public DataObject.IndexOptions? Index;
    }
}
