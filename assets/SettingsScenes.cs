// The settings page that the main menu and the pause menu push as "Settings".
namespace ProjectHolo.Assets
{
    public static class SettingsScenes
    {
        public static void AddTo(EHBaseHUD hud)
        {
        }
    }
}
