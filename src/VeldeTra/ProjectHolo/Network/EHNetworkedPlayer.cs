using Unity.Netcode;

public partial class EHNetworkedPlayer
{
    /// <summary>
    /// Receives the owner's unacknowledged inputs (oldest first, the last one at LastInputFrame),
    /// writes them into this player's controller and acknowledges the last frame.
    /// </summary>
    [Rpc(SendTo.NotOwner, Delivery = RpcDelivery.Unreliable)]
    private void SyncPlayerInputsRPC(FPlayerSerializedInputData InputData)
    {
        var GameMode = (EHNetworkedGameMode_DelayBased)EHGameInstance.Instance.GameMode;
        var Controller = EHGameInstance.Instance.GameState.GetPlayerControllerByIndex(PlayerData.Value.PlayerId - 1);
        int FirstFrame = InputData.LastInputFrame - InputData.Inputs.Length + 1;

        for (int i = 0; i < InputData.Inputs.Length; i++)
        {
            Controller.AssignTrueButtonInputAtFrame(FirstFrame + i - GameMode.RoundFrameOffset, (EHBaseController.EButtonInput)InputData.Inputs[i]);
        }

        LastSyncedFrame = InputData.LastInputFrame;
        SyncPlayerInputAckRPC(InputData.LastInputFrame);
    }
}
