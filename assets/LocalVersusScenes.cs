// Local versus: controller select, character select and stage select pages, the game scene and the stages.
namespace ProjectHolo.Assets
{
    public static class LocalVersusScenes
    {
        public static void AddTo(EHBaseHUD hud)
        {
        }
    }
}
