/*
 * Connects two players through Unity Lobby and Relay. The quick-play path first searches for open
 * lobbies with the same game version and joins one; if none can be joined, it hosts a new lobby.
 * Hosting allocates a relay, stores its join code in the lobby data, subscribes to lobby events,
 * starts Netcode as host and begins heartbeats. Joining reads that code after entering the lobby
 * and starts Netcode as a client. All state is static and shared: the current lobby, the cached
 * transport, the event subscription and the cancellation sources. LeaveLobby tears all of this
 * down, and lobby-event errors also lead there.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;
using CreateLobbyOptions = Unity.Services.Lobbies.CreateLobbyOptions;
using DataObject = Unity.Services.Lobbies.Models.DataObject;
using Player = Unity.Services.Lobbies.Models.Player;
using QueryFilter = Unity.Services.Lobbies.Models.QueryFilter;
using QueryLobbiesOptions = Unity.Services.Lobbies.QueryLobbiesOptions;
using Unity.Services.Relay.Models;
using UnityEngine.Events;
using UnityEngine.TextCore;

public static class EHMatchmakingService
{
    public const string VersionField = "Version";
    /// <summary>
    /// Seconds between heartbeat pings; Heartbeat multiplies it by 1000 for Task.Delay.
    /// </summary>
    private const int HeartbeatInterval = 15;
    private const int LobbyRefreshRate = 2;

    public static event Action<Lobby> CurrentLobbyRefreshed;
    
    private static UnityTransport transport;
    /// <summary>
    /// Looked up lazily from the NetworkManager singleton and cached; clearing it through the
    /// setter makes the next read fetch the component again.
    /// </summary>
    private static UnityTransport Transport
    {
        get
        {
            if (transport != null) { return transport;}
            return transport = NetworkManager.Singleton.GetComponent<UnityTransport>();
        }
        set => transport = value;
    }

    /// <summary>
    /// Set by creating or joining a lobby and cleared by LeaveLobby or ResetStatics; the heartbeat
    /// loop keeps running only while it is non-null.
    /// </summary>
    private static Lobby CurrentLobby;
    
    private static CancellationTokenSource HeartbeatSource;
    private static CancellationTokenSource updateLobbySource;
    
    private static ILobbyEvents SubscribedLobbyEvents;

    /// <summary>
    /// Raised from OnLobbyChangedEvent with the list carried by a lobby change, and only when that
    /// change includes players joining or leaving.
    /// </summary>
    public static UnityAction<List<LobbyPlayerJoined>> OnPlayerJoinedEvent;
    public static UnityAction<List<int>> OnPlayerLeftEvent;
    


    /// <summary>
    /// Shuts down and forgets the transport, so a later access re-reads it from the current
    /// NetworkManager, and drops the lobby reference without calling the lobby service.
    /// </summary>
    public static void ResetStatics()
    {
        if (Transport != null)
        {
            Transport.Shutdown();
            Transport = null;
        }

        CurrentLobby = null;
    }
    
    public static async Task<List<Lobby>> GatherLobbies()
    {

        // Asks for at most 15 lobbies that have a free slot, are unlocked and whose indexed S1
        // field equals this build's version, so only lobbies created with the same version string
        // come back.
        QueryLobbiesOptions queryLobbiesOptions = new QueryLobbiesOptions()
        {
            // Maximum number of lobbies returned
            Count = 15,

            Filters = new List<QueryFilter>
            {
                // Valid slots left
                new QueryFilter(QueryFilter.FieldOptions.AvailableSlots, "0",
                    QueryFilter.OpOptions.GT),
                
                // Not in-game filter
                new QueryFilter(QueryFilter.FieldOptions.IsLocked, "0",
                    QueryFilter.OpOptions.EQ),
                
                // Game Version
                new QueryFilter(QueryFilter.FieldOptions.S1, Application.version,
                    QueryFilter.OpOptions.EQ),
                
            },
            
            
        };
        
        var queryResponse = await LobbyService.Instance.QueryLobbiesAsync(queryLobbiesOptions);
        return queryResponse.Results;
        
    }
    /// <summary>
    /// Returns true after the first lobby that joins successfully; a failed join is logged and the
    /// next candidate is tried. If nothing joins, or nothing was found, it hosts a two-player lobby
    /// and returns false only when that creation throws.
    /// </summary>
    public static async Task<bool> CreateOrJoinLobby()
    {
         var Lobbies = await GatherLobbies();
         if (Lobbies.Count >0 )
         {
             foreach (var lobby in Lobbies)
             {
                 if (lobby.IsLocked)
                 {
                     continue;
                 }
                 
                 if (lobby.Players.Count >= lobby.MaxPlayers)
                 {
                     continue;
                 }

                 try
                 {
                     await JoinLobbyWithAllocation(lobby.Id);
                     
                     return true;
                 }
                 catch (Exception e)
                 {
                     Console.WriteLine(e);
                 }
             }
         }
         try
         {
            // Name and player count are fixed for quick play; Version fills the indexed S1 field
            // that GatherLobbies filters on.
            await CreateLobbyWithAllocation(new FLobbyData
            {
                MaxPlayers = 2,
                Name = "QuickPlayLobby",
                Version = Application.version,
            });
            
            return true;
         }
         catch (Exception e)
         {
             Console.WriteLine(e);
         }
         
         return false;
    }
    
    /// <summary>
    /// Order matters here. The relay allocation must exist before its join code can be fetched and
    /// put into the lobby, and the transport needs the allocation's server, key and connection data
    /// before StartHost. Exceptions from the awaited service calls reach the caller;
    /// CreateOrJoinLobby catches them.
    /// </summary>
    public static async Task CreateLobbyWithAllocation(FLobbyData LobbyData)
    {
       Allocation allocation = await RelayService.Instance.CreateAllocationAsync(LobbyData.MaxPlayers);

       string joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);

       // The join code is member-visible, so only players already in the lobby can read it. The
       // stage is picked uniformly from StageTypes, with indexes 0 to 3 because Range's upper
       // bound is exclusive. The version is public and indexed as S1 so queries can filter on it.
       CreateLobbyOptions createLobbyOptions = new CreateLobbyOptions
       {
           
       Data = new Dictionary<string, DataObject>
       {
            
           {EHNetworkContants.JoinKey, new DataObject(DataObject.VisibilityOptions.Member, joinCode)},
           {EHNetworkContants.StageKey, new DataObject(DataObject.VisibilityOptions.Member, 
               EHNetworkContants.StageTypes[UnityEngine.Random.Range(0,EHNetworkContants.StageTypes.Count)])},
           {EHNetworkContants.VersionKey, new DataObject(DataObject.VisibilityOptions.Public, LobbyData.Version, DataObject.IndexOptions.S1)},
       }
   };

      CurrentLobby = await LobbyService.Instance.CreateLobbyAsync(LobbyData.Name, LobbyData.MaxPlayers, createLobbyOptions);

      
      // Routes lobby changes to OnLobbyChangedEvent and subscription state changes to
      // OnLobbyConnectionStateChanged.
      var Callbacks = new LobbyEventCallbacks();
      Callbacks.LobbyChanged += OnLobbyChangedEvent;
      Callbacks.LobbyEventConnectionStateChanged += OnLobbyConnectionStateChanged;
      SubscribedLobbyEvents = await LobbyService.Instance.SubscribeToLobbyEventsAsync(CurrentLobby.Id, Callbacks);

      

      Transport.SetHostRelayData(allocation.RelayServer.IpV4, (ushort)allocation.RelayServer.Port, allocation.AllocationIdBytes, allocation.Key, allocation.ConnectionData);
      NetworkManager.Singleton.StartHost();

      // Started last, once CurrentLobby is set, because the loop stops as soon as CurrentLobby is
      // null; it runs fire-and-forget and is not awaited.
      Heartbeat();
    }

    /// <summary>
    /// Only Unsynced and Error cause a reaction, and both leave the lobby; the other states are
    /// normal subscription progress and are ignored.
    /// </summary>
    private static void OnLobbyConnectionStateChanged(LobbyEventConnectionState LbyConnectionState)
    {
        switch (LbyConnectionState)
        {
            case LobbyEventConnectionState.Unknown:
            case LobbyEventConnectionState.Unsubscribed:
            case LobbyEventConnectionState.Subscribing:
            case LobbyEventConnectionState.Subscribed:
                return;
            case LobbyEventConnectionState.Unsynced:
            case LobbyEventConnectionState.Error:
                LeaveLobby();
                break;
        }
    }


    /// <summary>
    /// Locking drops the lobby out of GatherLobbies results, which require IsLocked to be false; a
    /// failed update is only logged.
    /// </summary>
    public static async Task LockLobby()
    {
        try
        {
            await LobbyService.Instance.UpdateLobbyAsync(CurrentLobby.Id,new UpdateLobbyOptions{
                IsLocked = true
            });
        }
        catch (Exception e)
        {
            Debug.Log($"Failed Closing {e}");
        }
        
    }
    private static async void PeriodicallyRefreshLobby()
    {
        updateLobbySource = new CancellationTokenSource();
        await Task.Delay(1000 * LobbyRefreshRate);
        while(!updateLobbySource.IsCancellationRequested && CurrentLobby != null)
        {
            CurrentLobby = await LobbyService.Instance.GetLobbyAsync(CurrentLobby.Id);
            CurrentLobbyRefreshed?.Invoke(CurrentLobby);
            await Task.Delay(1000 * LobbyRefreshRate);
        }
    }
    /// <summary>
    /// Sends a heartbeat for the current lobby every 15 seconds so the lobby service keeps the
    /// hosted lobby active. It stops once LeaveLobby cancels HeartbeatSource or CurrentLobby
    /// becomes null.
    /// </summary>
    private static async void Heartbeat()
    {
        HeartbeatSource = new CancellationTokenSource();
        while (!HeartbeatSource.IsCancellationRequested && CurrentLobby != null )
        {
            await LobbyService.Instance.SendHeartbeatPingAsync(CurrentLobby.Id);
            await Task.Delay(1000 * HeartbeatInterval);
        }
    }


    /// <summary>
    /// Joins the lobby before calling Relay because the join code is member-visible data and
    /// becomes readable only once this player is a member. The player's build version is attached
    /// as public player data under VersionField.
    /// </summary>
    public static async Task JoinLobbyWithAllocation(string LobbyId)
    {
        JoinLobbyByIdOptions joinLobbyByIdOptions = new JoinLobbyByIdOptions
        {
            Player = new Player
            {
                Data = new Dictionary<string, PlayerDataObject>
                {
                    {VersionField, new PlayerDataObject(PlayerDataObject.VisibilityOptions.Public, Application.version)}
                }
            }
        };
        
        
       CurrentLobby = await LobbyService.Instance.JoinLobbyByIdAsync(LobbyId, joinLobbyByIdOptions);
       // Throws if the lobby data has no entry under JoinKey.
       JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(CurrentLobby.Data[EHNetworkContants.JoinKey].Value);


       // Client relay data also carries the host's connection data so the transport can reach the
       // host through the relay server.
       Transport.SetClientRelayData(joinAllocation.RelayServer.IpV4, (ushort)joinAllocation.RelayServer.Port, joinAllocation.AllocationIdBytes, joinAllocation.Key, joinAllocation.ConnectionData, joinAllocation.HostConnectionData);
       NetworkManager.Singleton.StartClient();
  
    }
    /// <summary>
    /// Stops both background loops, then unsubscribes from lobby events. The host deletes the
    /// lobby, while any other player only removes itself; either way the network session is shut
    /// down. If a lobby call throws, the error is logged and the session is still shut down and
    /// CurrentLobby cleared. Being async void, it cannot be awaited by callers.
    /// </summary>
    public static async void LeaveLobby()
    {
        HeartbeatSource?.Cancel();
        updateLobbySource?.Cancel();

        if (SubscribedLobbyEvents != null)
        {
            await SubscribedLobbyEvents.UnsubscribeAsync();
        }

        if (CurrentLobby != null)
        {
            try
            {

                if (CurrentLobby.HostId == EHAuthenticationService.PlayerId)
                {
                    await LobbyService.Instance.DeleteLobbyAsync(CurrentLobby.Id);
                    EHNetworkManager.Instance.Shutdown();

                }
                else
                {
                    await LobbyService.Instance.RemovePlayerAsync(CurrentLobby.Id, EHAuthenticationService.PlayerId);
                    EHNetworkManager.Instance.Shutdown();
                }



                CurrentLobby = null;

            }
            catch (Exception e)
            {
                Debug.Log(e);
                EHNetworkManager.Instance.Shutdown();
                CurrentLobby = null;
            }

        }


    }
    
    public static Lobby GetLobby()
    {
        return CurrentLobby;
    }

    /// <summary>
    /// Applies the change set to CurrentLobby in place, so GetLobby reflects it, then forwards the
    /// joined and left lists to the listeners.
    /// </summary>
    private async static void OnLobbyChangedEvent(ILobbyChanges LobbyChanges)
    {
        LobbyChanges.ApplyToLobby(CurrentLobby);
        if (LobbyChanges.PlayerJoined.Changed)
        {
            OnPlayerJoinedEvent?.Invoke(LobbyChanges.PlayerJoined.Value);
        }

        if (LobbyChanges.PlayerLeft.Changed)
        {
            OnPlayerLeftEvent?.Invoke(LobbyChanges.PlayerLeft.Value);
        }
    }
}
