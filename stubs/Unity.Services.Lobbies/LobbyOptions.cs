// Stand-in for Unity.Services.Lobbies: the options classes passed to LobbyService.
using System.Collections.Generic;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Lobbies
{
    public class QueryLobbiesOptions
    {
        public int Count { get; set; }

        public List<QueryFilter> Filters { get; set; } = new List<QueryFilter>();
    }

    /// <summary>
    /// Only Data here; the service's options also take IsPrivate and Player.
    /// </summary>
    public class CreateLobbyOptions
    {
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class UpdateLobbyOptions
    {
        public bool? IsLocked { get; set; }
    }

    public class JoinLobbyByIdOptions
    {
        public Player Player { get; set; }
    }
}
