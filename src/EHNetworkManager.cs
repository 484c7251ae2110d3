/*
 * Extends Netcode's NetworkManager as a single-instance manager that drives the lobby-to-match
 * flow. It listens for lobby joins, and once the lobby holds two or more players it locks the
 * lobby and shows a notice. When player data is marked set, the host loads the networked base
 * scene. On that load's completion it additively loads the stage scene named in the lobby data,
 * and after that load it starts player sync on the delay-based game mode. Exiting a match loads
 * the online main menu and leaves the lobby once that load completes.
 */
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class EHNetworkManager : NetworkManager
{
    private bool playerDataSet;
    private static EHNetworkManager instance;

    public static EHNetworkManager Instance
    {
        get => instance;
        private set => instance = value;
    }

    /// <summary>
    /// A second instance destroys its own GameObject and returns before subscribing, so only the
    /// first instance listens for player joins.
    /// </summary>
    protected void Awake()
    {
        if (instance)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        EHMatchmakingService.OnPlayerJoinedEvent += OnPlayerJoinedEvent;
    }

    /// <summary>
    /// Only the registered instance clears the static and unsubscribes; a duplicate destroyed in
    /// Awake never subscribed.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            EHMatchmakingService.OnPlayerJoinedEvent -= OnPlayerJoinedEvent;
        }
    }

    public async void LeaveLobbyAndReturnToMenu()
    {
        EHMatchmakingService.LeaveLobby();
    }

    /// <summary>
    /// On success it pops the Notice scene, and it shows the match wait scene only if a lobby is
    /// now held.
    /// </summary>
    public async void CreateOrJoinLobby()
    {
        var result = await EHMatchmakingService.CreateOrJoinLobby();
        if (result)
        {
            var messageScene = EHGameInstance.Instance.GameHUD.FindSceneByName("Notice");
            EHGameInstance.Instance.GameHUD.PopScene(messageScene);
            if (EHMatchmakingService.GetLobby() != null)
            {
                EHGameInstance.Instance.GameHUD.PushScene("MatchWait");
            }
        }
    }

    private async void OnPlayerJoinedEvent(List<LobbyPlayerJoined> JoinedPlayers)
    {
        foreach (var JoinedPlayer in JoinedPlayers)
        {
            Debug.LogWarning(JoinedPlayer.Player.Id);
        }

        // The threshold counts every player in the lobby, not just those in this event batch.
        if (EHMatchmakingService.GetLobby().Players.Count >= 2)
        {
            EHGameInstance.Instance.GameHUD.PopScene("MatchWait");
            await EHMatchmakingService.LockLobby();

            ((EHNetworkMessage)EHGameInstance.Instance.GameHUD.FindSceneByName("Notice")).ShowMessage("Mul_PlrJn");
        }
    }

    public void SetPlayerDataReceived(byte PlayerId, bool IsSet)
    {
        if (IsSet)
        {
            BeginLoadMatch();
        }
    }
    

    /// <summary>
    /// Clients return early; only the host starts the networked load and listens for its
    /// completion.
    /// </summary>
    private async void BeginLoadMatch()
    {
        if (!IsHost)
        {
            return;
        }
        SceneManager.LoadScene("BaseGameNetworked", UnityEngine.SceneManagement.LoadSceneMode.Single);
        SceneManager.OnLoadEventCompleted += OnGameSceneLoaded;
    }
    
    /// <summary>
    /// Valid only if the player data carries the version field and its value equals this build's
    /// Application.version; missing data or a missing key fails.
    /// </summary>
    public static bool VerifyPlayersValidInLobby(Player player)
    {
        return !(player.Data == null
                 || !player.Data.ContainsKey(EHMatchmakingService.VersionField)
                 || player.Data[EHMatchmakingService.VersionField].Value != Application.version);
    }

    /// <summary>
    /// One handler serves both loads: the Single base-scene load triggers the additive stage load,
    /// and the Additive load unsubscribes and starts player sync. Both need at least two clients
    /// completed; timeouts are only logged.
    /// </summary>
    private void OnGameSceneLoaded(string Scenename, LoadSceneMode Loadscenemode,
        List<ulong> Clientscompleted, List<ulong> Clientstimedout)
    {
        if (Clientstimedout.Count > 0)
        {
            Debug.LogError("There Was a problem loading our game");
        }

        if (Clientscompleted.Count >= 2 && Loadscenemode == LoadSceneMode.Single)
        {
            string StageID = EHMatchmakingService.GetLobby().Data[EHNetworkContants.StageKey].Value;
            EHWorldDataRow WorldData = EHGameInstance.Instance.DataTableManager.GetWorldDataById(StageID);

            SceneManager.LoadScene(WorldData.SceneToLoad, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            SceneManager.OnSynchronizeComplete += SceneManagerOnOnSynchronizeComplete;
        }

        if (Clientscompleted.Count >= 2 && Loadscenemode == LoadSceneMode.Additive)
        {
            SceneManager.OnLoadEventCompleted -= OnGameSceneLoaded;
            ((EHNetworkedGameMode_DelayBased)EHGameInstance.Instance.GameMode).BeginPlayerSync();
        }
    }

    private void SceneManagerOnOnSynchronizeComplete(ulong Clientid)
    {
    }

    public void BeginExitMatchAndReturnToLobby()
    {
        if (!IsHost)
        {
            return;
        }
        SceneManager.LoadScene("MainMenuOnline", UnityEngine.SceneManagement.LoadSceneMode.Single);
        SceneManager.OnLoadEventCompleted += OnMainMenuSceneLoaded;
    }

    private void OnMainMenuSceneLoaded(string Scenename, LoadSceneMode Loadscenemode,
        List<ulong> Clientscompleted, List<ulong> Clientstimedout)
    {
        SceneManager.OnLoadEventCompleted -= OnMainMenuSceneLoaded;
        EHMatchmakingService.LeaveLobby();
    }
}
