// Stand-in for Unity.Services.Lobbies: the Unity.Services.Lobbies.Models data classes (Lobby, Player, DataObject, QueryFilter, QueryResponse).
using System.Collections.Generic;

namespace Unity.Services.Lobbies.Models
{
    public class Lobby
    {
        public string Id { get; set; }

        public string HostId { get; set; }

        public int MaxPlayers { get; set; }

        public bool IsLocked { get; set; }

        public List<Player> Players { get; set; } = new List<Player>();

        public Dictionary<string, DataObject> Data { get; set; } = new Dictionary<string, DataObject>();
    }

    public class Player
    {
        public string Id { get; set; }

        public Dictionary<string, PlayerDataObject> Data { get; set; }
    }

    public class PlayerDataObject
    {
        public enum VisibilityOptions
        {
            Public
        }

        public PlayerDataObject(VisibilityOptions visibility, string value)
        {
            Visibility = visibility;
            Value = value;
        }

        public VisibilityOptions Visibility { get; }

        public string Value { get; }
    }

    public class DataObject
    {
        public enum VisibilityOptions
        {
            Public,
            Member
        }

        /// <summary>
        /// Only S1 exists here, while the service offers string slots S1 to S5 and number slots N1
        /// to N5.
        /// </summary>
        public enum IndexOptions
        {
            S1
        }

        public DataObject(VisibilityOptions visibility, string value)
        {
            Visibility = visibility;
            Value = value;
        }

        public DataObject(VisibilityOptions visibility, string value, IndexOptions index)
            : this(visibility, value)
        {
            Index = index;
        }

        public VisibilityOptions Visibility { get; }

        public string Value { get; }

        public IndexOptions? Index { get; }
    }

    public class QueryFilter
    {
        public enum FieldOptions
        {
            AvailableSlots,
            IsLocked,
            S1
        }

        /// <summary>
        /// Only EQ and GT exist here, while the service also has NE, LT, LE and GE.
        /// </summary>
        public enum OpOptions
        {
            EQ,
            GT
        }

        public QueryFilter(FieldOptions field, string value, OpOptions op)
        {
            Field = field;
            Value = value;
            Op = op;
        }

        public FieldOptions Field { get; }

        public string Value { get; }

        public OpOptions Op { get; }
    }

    public class QueryResponse
    {
        public List<Lobby> Results { get; set; } = new List<Lobby>();
    }
}
