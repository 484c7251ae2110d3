// The local game scene "BaseGame": the game instance copy with the match's world settings (game mode, game state, HUD,
// world manager, player state) and the game world with its spawn points and camera; and the stage scenes, loaded
// additively behind it.
using System.Collections.Generic;
using UnityEngine;
using VeldeTra.ProjectHolo;

namespace ProjectHolo.Assets
{
    public static class GameScene
    {
        public static void BuildLocalGame()
        {
            // Places the game instance with the local match's world settings, then builds the
            // world. The state, world manager and player state keys are the same as the networked
            // game's, so both scenes get whatever Cache.Get returns for those keys.
            GameInstance.Place(new FWorldSettings
            {
                GameMode = Cache.Get("LocalGameMode", BuildGameMode),
                GameState = Cache.Get("GameState", () => Prefab<EHGameState>("GameState")),
                GameHUD = GameHud.Get(),
                GameWorldManager = Cache.Get("GameWorldManager", BuildGameWorldManager),
                PlayerState = Cache.Get("PlayerState", BuildPlayerState),
            });
            BuildGameWorld();
        }

        /** The online game scene "BaseGameNetworked": the local game's world settings with the delay-based networked game mode. */
        public static void BuildNetworkedGame()
        {
            // Differs from the local build only in the game mode: the delay-based networked mode,
            // whose match returns to the online menu scene instead of character select.
            GameInstance.Place(new FWorldSettings
            {
                GameMode = Cache.Get("NetworkedGameMode", () => Timings(Prefab<EHNetworkedGameMode_DelayBased>("NetworkedGameMode"), MenuScenes.OnlineMenuScene)),
                GameState = Cache.Get("GameState", () => Prefab<EHGameState>("GameState")),
                GameHUD = GameHud.Get(),
                GameWorldManager = Cache.Get("GameWorldManager", BuildGameWorldManager),
                PlayerState = Cache.Get("PlayerState", BuildPlayerState),
            });
            BuildGameWorld();
        }

        /** A stage: its background, behind the game scene, and its music. */
        public static void BuildStage(string stageId)
        {
            // The first character is upper-cased, so "forest" gives the object Forest, the sprite
            // Forest_Background and the music Forest_Music. An empty id throws, since stageId[0]
            // is out of range.
            string title = char.ToUpper(stageId[0]) + stageId.Substring(1);
            Editor.Object(title).AddComponent<SpriteRenderer>().sprite = Editor.Sprite(title + "_Background");
            SceneMusic.Place(title + "_Music");
        }

        internal static T Prefab<T>(string name) where T : Component
        {
            using (Engine.AssetScope())
            {
                // The object and its single component are created inside an asset scope.
                return Editor.Object(name).AddComponent<T>();
            }
        }

        static EHLocalGameMode BuildGameMode()
        {
            // The local and networked modes use the same frame counts from Timings; only the
            // return scene differs between them.
            return Timings(Prefab<EHLocalGameMode>("LocalGameMode"), SelectScenes.CharacterSelectScene);
        }

        /** The frame counts of a match's phases, and the scene the game goes back to after it. */
        internal static T Timings<T>(T gameMode, string returnScene) where T : EHLocalGameMode
        {
            return gameMode
                .Set("CharacterSelectReturnToScene", Editor.Scene(returnScene))
                .Set("PregameFrameCount", 300)
                .Set("IntroFrameCount", 90)
                .Set("RoundStartFrameCount", 60)
                .Set("EndRoundFrameCount", 60)
                .Set("EndRoundTransitionFrameCount", 60)
                .Set("EndMatchFrameCount", 120)
                .Set("EndMatchWinPoseFrameCount", 150)
                .Set("EndMatchTransitionFrameCount", 180);
        }

        internal static EHGameWorldManager BuildGameWorldManager()
        {
            EHGameWorldManager manager = Prefab<EHGameWorldManager>("GameWorldManager");
            using (Engine.AssetScope())
            {
                // The spawn pool and time managers are added in a second asset scope, because
                // Prefab's scope has already closed when it returns.
                manager.SpawnPoolManager = manager.gameObject.AddComponent<EHSpawnPoolManager>();
                manager.WorldTimeManager = manager.gameObject.AddComponent<EHWorldTimeManager>();
            }
            return manager;
        }

        internal static EHPlayerState BuildPlayerState()
        {
            return Prefab<EHPlayerState>("PlayerState").Set("ComboScaleManager", Editor.Asset<EHComboManager>("ComboScaleManager"));
        }

        /** The camera that follows the two characters. */
        static EHFollowCamera BuildFollowCamera()
        {
            using (Engine.AssetScope())
            {
                GameObject go = Editor.Object("GameCamera");
                // The rig sits at z -10, the same depth the camera spawn points use.
                go.transform.position = new Vector3(0f, 0f, -10f);
                EHFollowCamera followCamera = go.AddComponent<EHFollowCamera>();
                go.AddComponent<EHEffectManagerComponent>();
                Transform container = Editor.Object("CameraContainer", go.transform).transform;
                GameObject cameraObject = Editor.Object("MainCamera", container);
                // The MainCamera tag lets Camera.main find this camera.
                cameraObject.tag = "MainCamera";
                Camera camera = cameraObject.AddComponent<Camera>();
                camera.orthographicSize = 5f;
                followCamera.Set("AssociatedCameras", new List<Camera> { camera });
                followCamera.Set("cameraContainer", container);
                // The offset of 2 on y matches the camera spawn points' height.
                followCamera.Set("CameraOffset", new FVector2(0f, 2f));
                return followCamera;
            }
        }

        /** The world the match is fought in: its bounds and, per region (center, left, right), the two players' spawn points and the camera's. */
        internal static void BuildGameWorld()
        {
            EHGameWorld world = Editor.Object("GameWorld").AddComponent<EHGameWorld>();
            // The regions keep this order: Center, Left, Right.
            world.SpawnRegionData = new[]
            {
                SpawnRegion("Center", world.transform, 0f),
                SpawnRegion("Left", world.transform, -5f),
                SpawnRegion("Right", world.transform, 5f),
            };
        }

        static FSpawnPointData SpawnRegion(string region, Transform parent, float centerX)
        {
            Transform root = Editor.Object(region, parent).transform;
            EHSpawnPoint player1 = Editor.Object("Player1Spawn", root).AddComponent<EHSpawnPoint>();
            // The two players stand 2.5 to either side of the region's center: for Left, at -7.5
            // and -2.5, with its camera at -5.
            player1.transform.position = new Vector3(centerX - 2.5f, 0f, 0f);
            player1.PlayerControllerId = 0;
            EHSpawnPoint player2 = Editor.Object("Player2Spawn", root).AddComponent<EHSpawnPoint>();
            player2.transform.position = new Vector3(centerX + 2.5f, 0f, 0f);
            player2.PlayerControllerId = 1;
            // Player 2 spawns on the right, so it faces left toward player 1.
            player2.IsFacingLeft = true;
            EHCameraSpawnPoint cameraSpawn = Editor.Object("CameraSpawn", root).AddComponent<EHCameraSpawnPoint>();
            cameraSpawn.transform.position = new Vector3(centerX, 2f, -10f);
            // Every region's camera spawn gets what Cache.Get returns for the key "FollowCamera".
            cameraSpawn.CameraTypeToSpawn = Cache.Get("FollowCamera", BuildFollowCamera);
            return new FSpawnPointData { CharacterSpawnPoints = new[] { player1, player2 }, CameraSpawnPoint = cameraSpawn };
        }
    }
}
