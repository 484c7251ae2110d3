// Registers each scene's builder by the scene's name, as Unity's build settings list the scenes.
using UnityEngine.SceneManagement;

namespace ProjectHolo.Assets
{
    public static class GameScenes
    {
        /** Registers every scene and returns the name of the first one. */
        public static string Register()
        {
            Cache.Clear();
            SceneManager.RegisterScene(MenuScenes.SplashScene, MenuScenes.BuildSplash);
            SceneManager.RegisterScene(MenuScenes.MainMenuScene, MenuScenes.BuildMainMenu);
            SceneManager.RegisterScene(SelectScenes.CharacterSelectScene, SelectScenes.BuildCharacterSelect);
            SceneManager.RegisterScene(DataTables.LocalGameScene, GameScene.BuildLocalGame);
            SceneManager.RegisterScene(DataTables.TrainingGameScene, TrainingScene.BuildTrainingGame);
            SceneManager.RegisterScene(MenuScenes.OnlineMenuScene, OnlineScenes.BuildOnlineMenu);
            SceneManager.RegisterScene(DataTables.NetworkedGameScene, GameScene.BuildNetworkedGame);
            foreach (string stageId in EHNetworkContants.StageTypes)
            {
                SceneManager.RegisterScene(DataTables.StageScene(stageId), () => GameScene.BuildStage(stageId));
            }
            return MenuScenes.SplashScene;
        }
    }
}
