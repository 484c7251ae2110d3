// Stand-in for Unity.Services.Lobbies: lobby event subscription, changes and connection state.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;

// The callbacks class sits in the global namespace, where src names it without a using.
public class LobbyEventCallbacks
{
    public event Action<ILobbyChanges> LobbyChanged;

    public event Action<LobbyEventConnectionState> LobbyEventConnectionStateChanged;
}

namespace Unity.Services.Lobbies
{
    public enum LobbyEventConnectionState
    {
        Unknown,
        Unsubscribed,
        Subscribing,
        Subscribed,
        Unsynced,
        Error
    }

    public interface ILobbyEvents
    {
        Task UnsubscribeAsync();
    }

    public interface ILobbyChanges
    {
        ChangedLobbyValue<List<LobbyPlayerJoined>> PlayerJoined { get; }

        ChangedLobbyValue<List<int>> PlayerLeft { get; }
    }

    public struct ChangedLobbyValue<T>
    {
        public ChangedLobbyValue(T value)
        {
            Changed = true;
            Value = value;
        }

        public bool Changed { get; }

        public T Value { get; }
    }

    public class LobbyPlayerJoined
    {
        public LobbyPlayerJoined(Player player)
        {
            Player = player;
        }

        public Player Player { get; }
    }

    internal class LobbyEvents : ILobbyEvents
    {
        public LobbyEvents(string lobbyId, LobbyEventCallbacks callbacks)
        {
            LobbyId = lobbyId;
            Callbacks = callbacks;
        }

        public string LobbyId { get; }

        public LobbyEventCallbacks Callbacks { get; private set; }

        public Task UnsubscribeAsync()
        {
            Callbacks = null;
            return Task.CompletedTask;
        }
    }
}
