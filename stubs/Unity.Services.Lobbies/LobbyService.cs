// Stand-in for Unity.Services.Lobbies: LobbyService, keeping the lobbies this process made or joined in memory.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Lobbies
{
    public class LobbyService
    {
        private readonly Dictionary<string, Lobby> Lobbies = new Dictionary<string, Lobby>();

        public static LobbyService Instance { get; } = new LobbyService();

        public Task<QueryResponse> QueryLobbiesAsync(QueryLobbiesOptions options)
        {
            var response = new QueryResponse();
            foreach (var lobby in Lobbies.Values)
            {
                if (response.Results.Count < options.Count && MatchesFilters(lobby, options.Filters))
                {
                    response.Results.Add(lobby);
                }
            }

            return Task.FromResult(response);
        }

        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options)
        {
            var lobby = new Lobby
            {
                Id = Guid.NewGuid().ToString("N"),
                HostId = AuthenticationService.Instance.PlayerId,
                MaxPlayers = maxPlayers,
                Data = options?.Data ?? new Dictionary<string, DataObject>()
            };
            lobby.Players.Add(new Player { Id = AuthenticationService.Instance.PlayerId });
            Lobbies[lobby.Id] = lobby;
            return Task.FromResult(lobby);
        }

        public Task<Lobby> JoinLobbyByIdAsync(string lobbyId)
        {
            Lobby lobby = GetStoredLobby(lobbyId);
            lobby.Players.Add(new Player { Id = AuthenticationService.Instance.PlayerId });
            return Task.FromResult(lobby);
        }

        public Task<Lobby> GetLobbyAsync(string lobbyId)
        {
            return Task.FromResult(GetStoredLobby(lobbyId));
        }

        public Task<Lobby> UpdateLobbyAsync(string lobbyId, UpdateLobbyOptions options)
        {
            Lobby lobby = GetStoredLobby(lobbyId);
            if (options.IsLocked.HasValue)
            {
                lobby.IsLocked = options.IsLocked.Value;
            }

            return Task.FromResult(lobby);
        }

        public Task<ILobbyEvents> SubscribeToLobbyEventsAsync(string lobbyId, LobbyEventCallbacks callbacks)
        {
            return Task.FromResult<ILobbyEvents>(new LobbyEvents(lobbyId, callbacks));
        }

        public Task SendHeartbeatPingAsync(string lobbyId)
        {
            return Task.CompletedTask;
        }

        public Task DeleteLobbyAsync(string lobbyId)
        {
            Lobbies.Remove(lobbyId);
            return Task.CompletedTask;
        }

        public Task RemovePlayerAsync(string lobbyId, string playerId)
        {
            if (Lobbies.TryGetValue(lobbyId, out Lobby lobby))
            {
                lobby.Players.RemoveAll(player => player.Id == playerId);
            }

            return Task.CompletedTask;
        }

        private Lobby GetStoredLobby(string lobbyId)
        {
            if (!Lobbies.TryGetValue(lobbyId, out Lobby lobby))
            {
                throw new KeyNotFoundException($"Lobby {lobbyId} not found");
            }

            return lobby;
        }

        private static bool MatchesFilters(Lobby lobby, List<QueryFilter> filters)
        {
            if (filters == null)
            {
                return true;
            }

            foreach (var filter in filters)
            {
                string fieldValue;
                switch (filter.Field)
                {
                    case QueryFilter.FieldOptions.AvailableSlots:
                        fieldValue = (lobby.MaxPlayers - lobby.Players.Count).ToString();
                        break;
                    case QueryFilter.FieldOptions.IsLocked:
                        fieldValue = lobby.IsLocked ? "1" : "0";
                        break;
                    default:
                        fieldValue = FindIndexedValue(lobby, DataObject.IndexOptions.S1);
                        break;
                }

                bool matches = filter.Op == QueryFilter.OpOptions.EQ
                    ? fieldValue == filter.Value
                    : fieldValue != null && int.TryParse(fieldValue, out int number) && int.TryParse(filter.Value, out int limit) && number > limit;
                if (!matches)
                {
                    return false;
                }
            }

            return true;
        }

        private static string FindIndexedValue(Lobby lobby, DataObject.IndexOptions index)
        {
            foreach (var data in lobby.Data.Values)
            {
                if (data.Index == index)
                {
                    return data.Value;
                }
            }

            return null;
        }
    }
}
