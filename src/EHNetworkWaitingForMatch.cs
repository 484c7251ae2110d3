/// <summary>
/// Back input, pressed or released, leaves the matchmaking lobby and closes this scene.
/// </summary>
public class EHNetworkWaitingForMatch : EHBaseScene
{
    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        base.OnBackButtonPressed(IsDown, Index);
        EHMatchmakingService.LeaveLobby();
        PopMe();
    }
}
