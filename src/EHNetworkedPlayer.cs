/*
 * Per-player network object. It publishes the local player's character choice and applies the
 * opponent's choice to the game config. It streams inputs unreliably while buffering every
 * unacknowledged input for resend, and it relays ping and match-start messages to the delay-based
 * game mode. On the owner, CachedInputs slot i holds the input for frame LastAckedFrame + 1 + i.
 */
using System;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

public partial class EHNetworkedPlayer : NetworkBehaviour
{
    /// <summary>
    /// Size of the input buffer, so at most this many unacknowledged frames fit, because
    /// AttemptSendInputs indexes it by the frame gap.
    /// </summary>
    public const int MaxAckDelay = 30;
    
    public int LastSyncedFrame { get; private set; } = -1;
    public int LastAckedFrame { get; private set; } = -1;

    /// <summary>
    /// Owner-writable and readable by everyone, so each client writes its own choice and sees the
    /// opponent's.
    /// </summary>
    public NetworkVariable<FNetworkCharacterData> PlayerData = new NetworkVariable<FNetworkCharacterData>(
        default(FNetworkCharacterData), NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
    
    private bool IsPlayerDataSet = false;
    private byte[] CachedInputs;
    private float TimeOfSendPing;
    

    /// <summary>
    /// The local player takes id 1 when hosting and 2 otherwise, then writes its online character
    /// and colour. An opponent's copy applies whatever value was already synced at spawn, since the
    /// change callback only reports later changes.
    /// </summary>
    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        
        ResetInputData();

        PlayerData.Initialize(this);
       
        PlayerData.OnValueChanged += OnCharacterDataUpdate;
        
        
        if (IsLocalPlayer)
        {
            int PlayerId = IsHost ? 1 : 2;

            var Settings = EHGameInstance.Instance.GetGameUserSettings();
            if (Settings)
            {
                PlayerData.Value = new FNetworkCharacterData
                {
                    PlayerId = (byte)PlayerId,
                    CharacterId = (byte)Settings.GetOnlineCharacterId(),
                    CharacterColor = (byte)Settings.GetOnlineColorIndex()
                };
            }
        }
        else
        {
           UpdateCharacterDataOnGameConfig(PlayerData.Value);
        }
       
       
       
    }


    public void ResetInputData()
    {
        if (IsOwner)
        {
            LastSyncedFrame = -1;
            LastAckedFrame = -1;
            CachedInputs = new byte[MaxAckDelay];
        }
    }

    /// <summary>
    /// Records Frame as the newest input and sends every input since the last ack, oldest first.
    /// For example, with LastAckedFrame 4 and Frame 7, Delta is 3: the input goes to slot 2, and
    /// slots 0 to 2 (frames 5 to 7) are sent. Delta must stay between 1 and MaxAckDelay; a frame
    /// equal to the ack gives 0 and sends nothing.
    /// </summary>
    public void AttemptSendInputs(ushort Frame, byte Input)
    {
        if (IsOwner)
        {
            LastSyncedFrame = Frame;

            int Delta = LastSyncedFrame - LastAckedFrame;
            if (Delta == 0)
            {
                return;
            }
            
                                              
            CachedInputs[Delta-1] = Input;

           
            byte[] Values = new byte[Delta];
            for (int i = 0; i < Delta; i++)
            {
                Values[i] = CachedInputs[i];
            }
            
            SyncPlayerInputsRPC(new FPlayerSerializedInputData() { LastInputFrame = Frame, Inputs = Values});
            
           

        }
    }

    /// <summary>
    /// Runs on the owner. Because delivery is unreliable, stale or repeated acks are ignored, and
    /// an ack past the newest sent frame is rejected. The remaining inputs then shift to the front:
    /// if the ack moves from 4 to 6 with LastSyncedFrame 7, slot 0 takes old slot 2, which holds
    /// frame 7.
    /// </summary>
    [Rpc(SendTo.Owner, Delivery = RpcDelivery.Unreliable)]
    public void SyncPlayerInputAckRPC(ushort LastReceivedFrame)
    {
        //simply remove all input frame that were received
        
        if (LastAckedFrame >= LastReceivedFrame) { return; }

        if (LastReceivedFrame > LastSyncedFrame)
        {
            Debug.LogError($"LastAcked: {LastReceivedFrame} is Greater than Last Synced{LastSyncedFrame}. This should never happen");
            return;
        }
        

        int OldAckedFrame = LastAckedFrame;
        
        LastAckedFrame = LastReceivedFrame;

        int Delta = (LastSyncedFrame - LastAckedFrame);
        for (int i = 0; i < Delta; i++)
        {

            CachedInputs[i] = CachedInputs[LastAckedFrame - OldAckedFrame + i];
        }

    }
    
    private void OnCharacterDataUpdate(FNetworkCharacterData OldCharacterData, FNetworkCharacterData NewCharacterData)
    {
        UpdateCharacterDataOnGameConfig(NewCharacterData);
    }

    /// <summary>
    /// Ignores unset data, then maps player id 1 or 2 to config slot 0 or 1. It fills in character,
    /// colour and controller, using the player controller for the local object and the default one
    /// for the opponent. Only the opponent's data marks that player as received.
    /// </summary>
    private void UpdateCharacterDataOnGameConfig(FNetworkCharacterData CharacterData)
    {
        if (CharacterData.IsValid() == false)
        {
            return;
        }

        IsPlayerDataSet = true;
        var Configs = EHGameInstance.Instance.GameConfig.PlayerConfigs;
        int Index = CharacterData.PlayerId - 1;
        
        if(Index < Configs.Length)
        {
            Configs[Index].PlayerId = CharacterData.PlayerId;
            Configs[Index].CharacterId = EHCharacterTable.GetCharacterIdByCharacterType((ECharacterType)CharacterData.CharacterId);
            Configs[Index].ColorPalette = CharacterData.CharacterColor;
            
            var Controllers = EHGameInstance.Instance.ControllerCollection;
            Configs[Index].CharacterController = IsLocalPlayer ? Controllers.PlayerController : Controllers.DefaultController;
            
            EHGameInstance.Instance.GameConfig.PlayerConfigs = Configs;

            if (IsLocalPlayer == false)
            {
                EHNetworkManager.Instance.SetPlayerDataReceived(CharacterData.PlayerId, true);
            }
        }
    }

    /// <summary>
    /// Starts a round trip: the owner reports whether its delay-based game mode has the background
    /// world ready, and the server hands the elapsed Time.time seconds to the game mode.
    /// </summary>
    public void SendPingRequestToOpponent()
    {
        TimeOfSendPing = Time.time;
        SendRequestOpponentPingRPC();
    }

    [Rpc(SendTo.Owner)]
    private void SendRequestOpponentPingRPC()
    {
        bool IsGameModeReady = EHGameInstance.Instance.GameMode != null 
                               && EHGameInstance.Instance.GameMode is EHNetworkedGameMode_DelayBased 
                               && ((EHNetworkedGameMode_DelayBased)EHGameInstance.Instance.GameMode).IsBackgroundWorldReady;
        
        SendReceivePingRequestToServerRPC(IsGameModeReady);
    }

    /// <summary>
    /// TimeOfSendPing is read from the server's copy of this object, so the duration holds when the
    /// server started the ping.
    /// </summary>
    [Rpc(SendTo.Server)]
    private void SendReceivePingRequestToServerRPC(bool IsGameModeReady)
    {
        float TimeDuration = Time.time - TimeOfSendPing;
        
        ((EHNetworkedGameMode_DelayBased)EHGameInstance.Instance.GameMode).OnOpponentPingReceived(TimeDuration, IsGameModeReady);
    }
    
    /// <summary>
    /// Reliable, so the owner does not miss its game mode switching to the Ready sync state.
    /// </summary>
    [Rpc(SendTo.Owner, Delivery = RpcDelivery.Reliable)]
    public void StartMatchRPC()
    {
        ((EHNetworkedGameMode_DelayBased)EHGameInstance.Instance.GameMode).SetNetworkedSyncState(ESyncState.Ready);
    }

}
