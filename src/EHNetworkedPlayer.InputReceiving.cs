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

        // Inputs from before this round's offset come late from the last round: they must not land in this one.
        for (int i = System.Math.Max(0, GameMode.RoundFrameOffset - FirstFrame); i < InputData.Inputs.Length; i++)
        {
            Controller.AssignTrueButtonInputAtFrame(FirstFrame + i - GameMode.RoundFrameOffset, (EHBaseController.EButtonInput)InputData.Inputs[i]);
        }

        LastSyncedFrame = InputData.LastInputFrame;
        SyncPlayerInputAckRPC(InputData.LastInputFrame);
    }
}
