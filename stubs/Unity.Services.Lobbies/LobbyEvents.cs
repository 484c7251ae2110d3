// Stand-in for Unity.Services.Lobbies: lobby event subscription, changes and connection state.
// A subscription reads its lobby's file once a frame (engine hook) and raises LobbyChanged with the players that joined
// or left since.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;

// The callbacks class sits in the global namespace, where src names it without a using.
public class LobbyEventCallbacks
{
    /// <summary>
    /// Only joined and left players are reported here, while the service's ILobbyChanges also
    /// carries changes to lobby data, host, lock state and name, and a LobbyDeleted flag.
    /// </summary>
    public event Action<ILobbyChanges> LobbyChanged;

    public event Action<LobbyEventConnectionState> LobbyEventConnectionStateChanged;

    internal void RaiseLobbyChanged(ILobbyChanges changes)
    {
        LobbyChanged?.Invoke(changes);
    }

    internal void RaiseConnectionState(LobbyEventConnectionState state)
    {
        LobbyEventConnectionStateChanged?.Invoke(state);
    }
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

        void ApplyToLobby(Lobby lobby);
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

    /// <summary>
    /// Carries no index of where the player joined, unlike the service's LobbyPlayerJoined, which
    /// also has PlayerIndex.
    /// </summary>
    public class LobbyPlayerJoined
    {
        public LobbyPlayerJoined(Player player)
        {
            Player = player;
        }

        public Player Player { get; }
    }

    internal class LobbyChanges : ILobbyChanges
    {
        public ChangedLobbyValue<List<LobbyPlayerJoined>> PlayerJoined { get; set; }

        public ChangedLobbyValue<List<int>> PlayerLeft { get; set; }

        // Brings a lobby snapshot up to date: the players that left go (highest index first), the ones that joined come.
        public void ApplyToLobby(Lobby lobby)
        {
            if (PlayerLeft.Changed)
            {
                var left = new List<int>(PlayerLeft.Value);
                left.Sort();
                for (int i = left.Count - 1; i >= 0; i--)
                {
                    if (left[i] < lobby.Players.Count)
                    {
                        lobby.Players.RemoveAt(left[i]);
                    }
                }
            }

            if (PlayerJoined.Changed)
            {
                foreach (LobbyPlayerJoined joined in PlayerJoined.Value)
                {
                    lobby.Players.Add(joined.Player);
                }
            }
        }
    }

    internal class LobbyEvents : ILobbyEvents
    {
        private static readonly List<LobbyEvents> Active = new List<LobbyEvents>();

        private static bool Hooked;

        private LobbyRecord Seen;

        private LobbyEventCallbacks Callbacks;

        private LobbyEvents(LobbyRecord seen, LobbyEventCallbacks callbacks)
        {
            Seen = seen;
            Callbacks = callbacks;
        }

        internal static LobbyEvents Subscribe(LobbyRecord seen, LobbyEventCallbacks callbacks)
        {
            var subscription = new LobbyEvents(seen, callbacks);
            Active.Add(subscription);
            if (!Hooked)
            {
                Hooked = true;
                Engine.BeforeFrame += PollAll;
            }

            callbacks?.RaiseConnectionState(LobbyEventConnectionState.Subscribed);
            return subscription;
        }

        public Task UnsubscribeAsync()
        {
            return ServiceCalls.Run(() =>
            {
                if (Active.Remove(this))
                {
                    Callbacks?.RaiseConnectionState(LobbyEventConnectionState.Unsubscribed);
                }

                Callbacks = null;
            });
        }

        private static void PollAll()
        {
            foreach (LobbyEvents subscription in Active.ToArray())
            {
                try
                {
                    subscription.Poll();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void Poll()
        {
            LobbyRecord now;
            try
            {
                now = ServiceFiles.Read<LobbyRecord>(LobbyService.Kind, Seen.Id);
            }
            catch (System.IO.IOException)
            {
                return;
            }

            // A deleted lobby ends the subscription silently here, with no change and no
            // connection-state event, where the service sends a change with LobbyDeleted set.
            if (now == null)
            {
                // The lobby is gone: no more changes will come.
                Active.Remove(this);
                return;
            }

            if (now.Version == Seen.Version)
            {
                return;
            }

            LobbyRecord before = Seen;
            Seen = now;
            var joined = new List<LobbyPlayerJoined>();
            foreach (string id in now.PlayerIds)
            {
                if (!before.PlayerIds.Contains(id))
                {
                    joined.Add(new LobbyPlayerJoined(new Player { Id = id }));
                }
            }

            var left = new List<int>();
            for (int i = 0; i < before.PlayerIds.Count; i++)
            {
                if (!now.PlayerIds.Contains(before.PlayerIds[i]))
                {
                    left.Add(i);
                }
            }

            if (joined.Count == 0 && left.Count == 0)
            {
                return;
            }

            var changes = new LobbyChanges();
            if (joined.Count > 0)
            {
                changes.PlayerJoined = new ChangedLobbyValue<List<LobbyPlayerJoined>>(joined);
            }

            if (left.Count > 0)
            {
                changes.PlayerLeft = new ChangedLobbyValue<List<int>>(left);
            }

            Callbacks?.RaiseLobbyChanged(changes);
        }
    }
}
