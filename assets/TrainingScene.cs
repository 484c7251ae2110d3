// The training scene "BaseGameTraining": the local game scene with the training game mode (its dummy and player
// controllers and the hitbox, collider and hitstun overlays it hands to the characters), the training game state and the
// training HUD.
using UnityEngine;
using VeldeTra.Training;

namespace ProjectHolo.Assets
{
    /// <summary>
    /// Assembles the training world from cached prototypes plus the shared game-scene pieces.
    /// </summary>
    public static class TrainingScene
    {
        public static void BuildTrainingGame()
        {
            // Game mode, game state, world manager and player state come through Cache.Get, so a
            // second build reuses them. The HUD is taken from GameHud.GetTraining each time.
            GameInstance.Place(new FWorldSettings
            {
                GameMode = Cache.Get("TrainingGameMode", BuildGameMode),
                GameState = Cache.Get("TrainingGameState", () => GameScene.Prefab<EHTrainingGameState>("TrainingGameState")),
                GameHUD = GameHud.GetTraining(),
                GameWorldManager = Cache.Get("GameWorldManager", GameScene.BuildGameWorldManager),
                PlayerState = Cache.Get("PlayerState", GameScene.BuildPlayerState),
            });
            // The world settings are placed first, then the game world is built from them.
            GameScene.BuildGameWorld();
        }

        static EHTrainingGameMode BuildGameMode()
        {
            // The game mode is given GameScene's timings with the character select scene before
            // its training controllers are attached.
            EHTrainingGameMode gameMode = GameScene.Timings(GameScene.Prefab<EHTrainingGameMode>("TrainingGameMode"), SelectScenes.CharacterSelectScene);
            gameMode.Set("TrainingController", GameScene.Prefab<EHTrainingController>("TrainingController"));
            gameMode.Set("TrainingPlayerController", GameScene.Prefab<EHPlayerControllerTraining>("TrainingPlayerController"));
            // All three overlays are built as prototypes inside the asset scope and stored on the
            // game mode.
            using (Engine.AssetScope())
            {
                GameObject hitbox = Editor.Object("TrainingHitbox");
                hitbox.AddComponent<SpriteRenderer>().sprite = Editor.Sprite("TrainingBox");
                // Hitboxes are drawn red, hurtboxes green and hitstun yellow. All three use the
                // TrainingBox sprite shared with the collider overlay.
                gameMode.Set("TrainingHitbox", hitbox.AddComponent<EHTrainingHitbox>()
                    .Set("HitboxColor", Color.red)
                    .Set("HurtboxColor", Color.green)
                    .Set("HitstunColor", Color.yellow));

                GameObject collider = Editor.Object("TrainingCollider");
                collider.AddComponent<SpriteRenderer>().sprite = Editor.Sprite("TrainingBox");
                gameMode.Set("TrainingCollider", collider.AddComponent<EHTrainingCollider2D>());

                // The meter component sits on the parent, and its bar sprite is a child object.
                GameObject meter = Editor.Object("TrainingHitstunMeter");
                Editor.Object("HitstunBar", meter.transform).AddComponent<SpriteRenderer>().sprite = Editor.Sprite("TrainingBar");
                gameMode.Set("TrainingHitstunMeter", meter.AddComponent<EHTrainingHitstunMeter>());
            }
            return gameMode;
        }
    }
}
