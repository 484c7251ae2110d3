// What the training HUD adds to the game HUD: the recording panel, the live input display, the input history and the
// "TrainingSettings" page that the pause menu pushes (the dummy's stance, block and wake-up action, the game speed and
// the overlays).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VeldeTra.ProjectHolo.UI;

namespace ProjectHolo.Assets
{
    /// <summary>
    /// Every object is parented under the HUD's own transform. The trailing line and the
    /// input-history row are built once as prototypes and fetched through Cache.Get under fixed
    /// keys.
    /// </summary>
    public static class TrainingHud
    {
        /// <summary>
        /// Each settings row sits at y = -60 * i below the first, so the eighth row (i = 7) lands
        /// at -420.
        /// </summary>
        const float RowHeight = 60f;

        public static void AddTo(EHGameHUD hud)
        {
            Transform root = hud.transform;
            GameObject recording = Editor.UIObject("Recording", root);
            // Set returns the component it was called on, which lets the two texts be chained onto
            // the freshly added EHTrainingUI.
            recording.AddComponent<EHTrainingUI>()
                .Set("RecordingText", Editor.Text("RecordingState", recording.transform))
                .Set("FrameCountText", Editor.Text("RecordingFrames", recording.transform));

            GameObject input = Editor.UIObject("InputDisplay", root);
            EHTrainingPlayerInputUI inputUI = input.AddComponent<EHTrainingPlayerInputUI>();
            GameObject joystick = Editor.UIObject("Joystick", input.transform);
            // The joystick component gets the shared trailing-line prototype, a fixed offset of 20
            // and its stick image before it is handed to the input display.
            inputUI.Set("JoystickUI", joystick.AddComponent<EHTrainingJoystickUI>()
                .Set("PrefabTrailingLine", Cache.Get("TrailingLine", BuildTrailingLine))
                .Set("JoystickOffset", 20f)
                .Set("JoystickIcon", Editor.Image("Stick", joystick.transform, Editor.Sprite("Stick"))));
            // All four face buttons come from one builder, and the name picks the child and sprite
            // names: "Light" gives LightButton, LightIcon, LightHeld and LightReleased.
            inputUI.Set("LightAttackButton", Button("Light", input.transform));
            inputUI.Set("MediumAttackButton", Button("Medium", input.transform));
            inputUI.Set("HeavyAttackButton", Button("Heavy", input.transform));
            inputUI.Set("SpecialAttackButton", Button("Special", input.transform));

            // The history component gets only the row prototype, built on the first request and
            // reused afterwards.
            Editor.UIObject("InputHistory", root).AddComponent<EHTrainingInputHistory>()
                .Set("TrainingInputPrefab", Cache.Get("TrainingInput", BuildTrainingInput));

            // The settings page is built under the same root and registered under the same name
            // that SettingsPage gives its scene object.
            Hud.AddScene(hud, "TrainingSettings", SettingsPage(root));
        }

        /** A face button of the input display: its icon shows it held or released, and it plays its press animation. */
        static EHTrainingButton Button(string button, Transform parent)
        {
            GameObject go = Editor.UIObject(button + "Button", parent);
            Image icon = Editor.Image(button + "Icon", go.transform);
            // The Animator gets a controller made in code holding a single 0.2 s clip named
            // TrainingButtonPressed, so no controller asset is needed.
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { name = "TrainingButtonPressed", length = 0.2f } },
            };
            return go.AddComponent<EHTrainingButton>()
                .Set("ButtonIcon", icon)
                .Set("ButtonHeldSprite", Editor.Sprite(button + "Held"))
                .Set("ButtonReleasedSprite", Editor.Sprite(button + "Released"));
        }

        /// <summary>
        /// The line is created inside Engine.AssetScope with no parent. The scope ends when the
        /// using block exits, even if creation throws.
        /// </summary>
        static EHTrailingLine BuildTrailingLine()
        {
            using (Engine.AssetScope())
            {
                return Editor.UIObject("TrailingLine").AddComponent<EHTrailingLine>();
            }
        }

        /** A row of the input history: the direction's arrow and a mark for each face button, seen only while it is down. */
        static EHTrainingInput BuildTrainingInput()
        {
            using (Engine.AssetScope())
            {
                Transform root = Editor.UIObject("Input").transform;
                // A released button's mark is fully transparent. GameRunner.Screen skips images
                // with zero alpha, so only held buttons show up in its output.
                Color up = Color.clear;
                return root.gameObject.AddComponent<EHTrainingInput>()
                    .Set("DirectionalSprite", Editor.Sprite("Arrow"))
                    .Set("DirectionalSpriteNeutral", Editor.Sprite("Neutral"))
                    .Set("DirectionalInput", Editor.Image("Direction", root))
                    .Set("LightInput", Editor.Image("L", root, Editor.Sprite("Light")))
                    .Set("MediumInput", Editor.Image("M", root, Editor.Sprite("Medium")))
                    .Set("HeavyInput", Editor.Image("H", root, Editor.Sprite("Heavy")))
                    .Set("SpecialInput", Editor.Image("S", root, Editor.Sprite("Special")))
                    .Set("LightDown", Color.white).Set("LightUp", up)
                    .Set("MediumDown", Color.white).Set("MediumUp", up)
                    .Set("HeavyDown", Color.white).Set("HeavyUp", up)
                    .Set("SpecialDown", Color.white).Set("SpecialUp", up);
            }
        }

        /** The training settings: Up/Down pick a row, Left/Right change it, Submit flips a switch, Cancel applies all and goes back. */
        static EHTrainingSettingsMenu SettingsPage(Transform parent)
        {
            EHTrainingSettingsMenu menu = Hud.Scene<EHTrainingSettingsMenu>("TrainingSettings", parent, true);
            Transform page = menu.transform;
            Editor.LocalizedText("Title", page, "Trn_Title");
            menu.Set("HighlightImage", Editor.Image("Highlight", page));
            menu.Set("SelectableUIToDisable", new EHSelectableSettingsUI[0]);

            // The list is the menu's own field, so rows are appended to it in place. The cast
            // throws if that field holds another type.
            List<EHSelectableUI> rows = (List<EHSelectableUI>)menu.Get("SelectableUIList");
            // SettingsScenes.Row parses each setting string into the row's SettingType enum, so
            // every string must be a member name. A misspelt one throws ArgumentException while
            // the HUD is being built.
            rows.Add(SettingsScenes.Option("Training_BotStance", page, "Trn_Stance"));
            rows.Add(SettingsScenes.Option("Training_BotBlockType", page, "Trn_Block"));
            rows.Add(SettingsScenes.Option("Training_BotAwakeType", page, "Trn_WakeUp"));
            rows.Add(SettingsScenes.Option("Training_TimeScale", page, "Trn_Speed"));
            // The four overlay switches are toggle rows, and Submit flips them through their
            // button.
            rows.Add(SettingsScenes.Toggle("Training_ShowHitBoxes", page, "Trn_Hitboxes"));
            rows.Add(SettingsScenes.Toggle("Training_ShowHitstun", page, "Trn_Hitstun"));
            rows.Add(SettingsScenes.Toggle("Training_ShowUserInput", page, "Trn_Input"));
            rows.Add(SettingsScenes.Toggle("Training_ShowInputHistory", page, "Trn_History"));
            // Training_BotStance stays at 0 and Training_ShowInputHistory, the eighth row, ends at
            // -420.
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].transform.localPosition = new Vector3(0f, -RowHeight * i, 0f);
            }
            return menu;
        }
    }
}
