/*
 * Runs a networked match against one remote player on top of the local game mode. Each fixed step
 * sends the local input for the current frame, and the simulation advances only when the
 * opponent's input for the delayed frame has arrived and unacknowledged local frames stay under a
 * limit. Before play it exchanges pings, averages them and waits half the average before marking
 * itself ready. Frames sent over the network add RoundFrameOffset, so after a round they continue
 * past the last synced frame. Stalling too long shows a disconnect notice and returns to the
 * lobby.
 */
using System.Collections;
using VeldeTra.ProjectHolo.Core.Input;
using VeldeTra.ProjectHolo.UI;
using UnityEngine;
using Unity.Netcode;
using Unity.Services.Core;
using Unity.Services.Lobbies.Models;


public class EHNetworkedGameMode_DelayBased : EHLocalGameMode
{
    private const int MaxTimeToWait = 600; // 10 seconds
    private const int DelayBetweenSends = 5;
    /// <summary>
    /// Counts fixed steps spent stalled or unsynced; it resets to zero on every step that reaches
    /// base.FixedUpdate.
    /// </summary>
    private int Time;
    /// <summary>
    /// Stays byte.MaxValue until Start finds the local player; uses subtract one to get a player
    /// index.
    /// </summary>
    private byte PlayerId = byte.MaxValue;

    private EHNetworkedPlayer LocalPlayer;
    private EHNetworkedPlayer NonLocalPlayer;

    private EHPlayerController CachedPlayerController;
    public int RoundFrameOffset { get; private set; }

    private ESyncState CurrentSyncState;

    protected override void Start()
    {
        base.Start();
        
        GameState.OnCurrentGameStateChanged += OnMatchStateChanged;
        GameState.OnResetRound += OnResetRound;

        var FoundPlayers = FindObjectsOfType<EHNetworkedPlayer>();
        foreach (var FoundPlayer in FoundPlayers)
        {
            if (FoundPlayer.IsLocalPlayer)
            {
                LocalPlayer = FoundPlayer;
            }

            if (!FoundPlayer.IsLocalPlayer)
            {
                NonLocalPlayer = FoundPlayer;
            }
        }
        
        if (LocalPlayer)
        {
            PlayerId = LocalPlayer.PlayerData.Value.PlayerId;
        }
    }
    

    protected override void FixedUpdate()
    {
        // While not ready, the disconnect routine starts once, when the counter hits exactly 1801,
        // which is about 30 seconds by the 600 = 10 seconds scale.
        if (CurrentSyncState != ESyncState.Ready)
        {
            Time++;

            if (Time == 1801)
            {
                StartCoroutine(PlayerDisconnectedCoroutine());
            }
            return;
        }

        var CurrentFrame = GameState.r_CurrentFrame + RoundFrameOffset;
        switch (GameState.r_MatchState)
        {
            case EHGameState.EMatchState.InMatch:
                // Input for a frame is sampled and sent only once, when that frame is newer than
                // the last synced one.
                if (LocalPlayer.LastSyncedFrame < CurrentFrame)
                {
                    UpdateControllerInputs_Internal();
                    AttemptSendPlayerInput((ushort)CurrentFrame);
                }

                // Stall if the opponent's input for CurrentFrame minus the delay has not arrived,
                // or if too many frames await acknowledgement. Example: delay 5 at frame 100 needs
                // opponent frames through 95.
                if (NonLocalPlayer.LastSyncedFrame < CurrentFrame - EHBaseController.InputButtonDelay ||
                    LocalPlayer.LastSyncedFrame - LocalPlayer.LastAckedFrame >= EHNetworkedPlayer.MaxAckDelay)
                {
                    Time++;

                    if (Time == MaxTimeToWait + 1)
                    {
                        StartCoroutine(PlayerDisconnectedCoroutine());
                    }

                    // While stalled, the current frame's input is resent every fifth step.
                    if (Time % DelayBetweenSends == 0)
                    {
                        AttemptSendPlayerInput((ushort)CurrentFrame);
                    }

                    return;
                }
                break;
            default:
                // Between rounds, the frame before the offset is resent until either the local
                // copy is acknowledged or the opponent's arrives.
                if (LocalPlayer.LastAckedFrame < RoundFrameOffset - 1 &&
                    NonLocalPlayer.LastSyncedFrame < RoundFrameOffset - 1)
                {
                    AttemptSendPlayerInput((ushort)(RoundFrameOffset - 1));
                    return;
                }
                break;
        }

        Time = 0;
        base.FixedUpdate();
    }

    protected override void UpdateControllerInputs()
    {
        // Do nothing
    }

    public override void PauseGame(int PlayerNum)
    {
    }

    protected override void InitializeInputDelay()
    {
        // The input delay equals the resend interval, five frames.
        EHBaseController.InputButtonDelay = DelayBetweenSends;
    }

    void AttemptSendPlayerInput(ushort Frame)
    {
        // Reads the true input at the round-relative frame and sends it tagged with the absolute
        // frame.
        var PlayerIndex = PlayerId - 1;
        var Controller = GameState.GetPlayerControllerByIndex(PlayerIndex);
        var Input = (byte)Controller.GetTrueButtonInputAtFrame(Frame - RoundFrameOffset);
        LocalPlayer.AttemptSendInputs(Frame, Input);
    }

    private void DebugDisplay()
    {
        EHDebugUI.Instance.PrintMessage($"CurrentFrame {GameState.r_CurrentFrame} \n" +
                                        $"Last Synced Frame {LocalPlayer.LastSyncedFrame}\n" +
                                        $"Last Acked Frame {LocalPlayer.LastAckedFrame}");
    }
    private void OnMatchStateChanged(EHGameState.EMatchState MatchState, EHGameState.EMatchState OldState)
    {
        if (OldState == EHGameState.EMatchState.InMatch && MatchState != EHGameState.EMatchState.InMatch)
        {
            // Leaving the match fixes the offset one past the last synced frame, where the next
            // round's network frames begin.
            RoundFrameOffset = LocalPlayer.LastSyncedFrame + 1;
        }

        if (MatchState == EHGameState.EMatchState.EndMatch)
        {
            // Update Online User Game Stats
            var GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
            if (GameUserSettings)
            {
                var bIsWinner = GameState.GetWinner() == PlayerId - 1;
                GameUserSettings.IncrementOnlineGamesPlayed(bIsWinner);
            }
        }
    }

    private void OnResetRound()
    {
    }
    
    /// <summary>
    /// Until the opponent reports ready, a ping is only answered with a new request and is not
    /// counted.
    /// </summary>
    public void OnOpponentPingReceived(float Delay, bool GameModeReady)
    {
        if (!GameModeReady)
        {
            NonLocalPlayer?.SendPingRequestToOpponent();
            return;
        }

        _pingCount++;

        // The first two counted pings are summed and another is requested. Example: 0.04, 0.06,
        // then 0.08 gives 0.18 / 3 = 0.06, so the local side becomes ready after 0.03 s.
        if (_pingCount < MaxPingCount)
        {
            NonLocalPlayer?.SendPingRequestToOpponent();
            _opponentPingAverage += Delay;
            return;
        }

        // Opponent ping is one way, but our net stack uses RTT/2 which will act as our delay
        var averagedOpponentPing_Adjusted = (_opponentPingAverage + Delay) / _pingCount;
        StartCoroutine(DelayStartGame(averagedOpponentPing_Adjusted * 0.5f));
        // The opponent is told to start at once, while the local side waits the halved delay.
        NonLocalPlayer?.StartMatchRPC();
    }

    private int _pingCount;
    private const int MaxPingCount = 3;
    private float _opponentPingAverage;

    private IEnumerator DelayStartGame(float Delay)
    {
        yield return new WaitForSecondsRealtime(Delay);
        SetNetworkedSyncState(ESyncState.Ready);
    }

    public void SetNetworkedSyncState(ESyncState SyncState)
    {
        CurrentSyncState = SyncState;
    }

    public override void ReturnToLobbyAfterMatchEnd()
    {
        EHMatchmakingService.LeaveLobby();
        EHGameInstance.Instance.LoadLevel(CharacterSelectReturnToScene);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the disconnect notice if the Notice scene exists, waits five unscaled seconds, then
    /// leaves the lobby and disables this mode.
    /// </summary>
    IEnumerator PlayerDisconnectedCoroutine()
    {
        var MessageScene = EHGameInstance.Instance.GameHUD.FindSceneByName("Notice");
        if (MessageScene != null)
        {
            ((EHNetworkMessage)MessageScene).ShowMessage("Mul_Dis");
        }

        yield return new WaitForSecondsRealtime(5f);
        ReturnToLobbyAfterMatchEnd();
    }

    public bool IsBackgroundWorldReady { get; private set; }

    public override void OnBackgroundWorldReady()
    {
        base.OnBackgroundWorldReady();
        IsBackgroundWorldReady = true;
    }

    public void BeginPlayerSync()
    {
        if (NonLocalPlayer != null)
        {
            NonLocalPlayer.SendPingRequestToOpponent();
        }
    }
}
