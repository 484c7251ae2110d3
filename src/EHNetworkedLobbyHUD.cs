/// <summary>
/// Lobby HUD that, in Awake, writes games won and games played from the saved online data into a
/// text label, skipping this when no user settings object is returned.
/// </summary>
public class EHNetworkedLobbyHUD : EHBaseHUD
{
    [UnityEngine.SerializeField] private TMPro.TMP_Text GameStatText;

    protected override void Awake()
    {
        base.Awake();
        UpdateGameStats();
    }

    private void UpdateGameStats()
    {
        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
        if (GameUserSettings)
        {
            FOnlineData OnlineData = GameUserSettings.GetOnlineData();

            GameStatText.text = $"Games Won: {OnlineData.GamesWon}\nGames Played: {OnlineData.GamesPlayed}";
        }
    }
}
