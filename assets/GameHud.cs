// The game HUD of a match: a panel per player (portrait, name, health, burst, meter, round icons, combo counter, event
// notice), the timer, the cinematic bars and the overlay with the round and winner texts, the intro frames, the fade,
// the pause menu and the command list.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VeldeTra.ProjectHolo.UI;

namespace ProjectHolo.Assets
{
    public static class GameHud
    {
        public static EHGameHUD Get()
        {
            // Hands the build to Cache.Get under the key "GameHUD"; GetTraining uses its own key
            // and builds with training set, so the two HUDs are separate objects.
            return Cache.Get("GameHUD", () => Build(false));
        }

        /** The HUD of the training scene: the same, with the training entry in the pause menu and the training overlays. */
        public static EHGameHUD GetTraining()
        {
            return Cache.Get("TrainingHUD", () => Build(true));
        }

        static EHGameHUD Build(bool training)
        {
            EHGameHUD hud;
            using (Engine.AssetScope())
            {
                hud = Hud.Create<EHGameHUD>("GameHUD");
                Transform root = hud.transform;
                // The panels are stored in order, P1 first, so index 0 is the first player's panel
                // and index 1 the second's.
                hud.PlayerUIList = new[] { PlayerUI("P1", root), PlayerUI("P2", root) };
                hud.TimerText = Editor.Text("Timer", root);

                GameObject cinematic = Editor.UIObject("CinematicUI", root);
                // The bars start hidden; only the cinematic clips turn them on.
                Editor.Image("CinematicBars", cinematic.transform, Editor.Sprite("CinematicBars")).gameObject.SetActive(false);
                // The intro's 0.5 s is the 30 frames the super's effect plays at 60 per second,
                // and the outro's 20/60 s is its 20 frames.
                AnimationClip intro = new AnimationClip { name = "Cinematic_Intro", length = 0.5f };
                AnimationClip outro = new AnimationClip { name = "Cinematic_Outro", length = 20f / 60f };
                // The intro keeps the bars off at time 0 and turns them on from 1/60 s. A round
                // reset that plays only the intro's first frame therefore leaves them hidden,
                // while the super's 30 frames show them.
                intro.Curves.Add(new AnimationClipCurve { Path = "CinematicBars", Component = "GameObject", Field = "m_IsActive", Curve = Stepped(0f, 0f, 1f / 60f, 1f) });
                // The outro instead shows the bars from its start and hides them at 20/60 s, its
                // end.
                Shows(outro, "CinematicBars");
                // Driven by hand, as the characters are: the super's effect plays the intro for 30 frames and the outro for 20, and
                // each round's reset plays the intro's first frame, which a running Animator would play on.
                Animator bars = cinematic.AddComponent<Animator>();
                bars.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { intro, outro } };
                bars.enabled = false;
                // The cinematic component gets the same two clip objects that the Animator holds,
                // so both refer to one intro and one outro.
                hud.Set("CinematicUI", cinematic.AddComponent<EHCinematicUI>().Set("IntroAnimationClip", intro).Set("OutroAnimationClip", outro));

                EHUIOverlay overlay = Overlay(root);
                hud.Set("UIOverlay", overlay);
                // The pause menu, command list and notice scenes are parented to the overlay, so
                // they sit under its own Canvas rather than directly under the HUD root.
                Hud.AddScene(hud, "PauseMenu", PauseScreen(overlay.transform, training));
                Hud.AddScene(hud, "Command", CommandScene(overlay.transform));
                Hud.AddScene(hud, "Notice", OnlineScenes.Notice(overlay.transform));
                overlay.Set("FadeUI", MenuScenes.FadeIn("Fade", overlay.transform));
                SettingsScenes.AddTo(hud);
                // SettingsScenes.AddTo must run before this lookup, which marks the settings scene
                // as a popup scene.
                hud.FindSceneByName("Settings").Set("isPopupScene", true);
                if (training)
                {
                    // Only the training build adds the training overlays; the pause menu's extra
                    // entry comes from the training flag passed to PauseScreen above.
                    TrainingHud.AddTo(hud);
                }
            }
            return hud;
        }

        /** One player's panel; its objects are named after the player (P1, P2) so the screen tells them apart. */
        static EHPlayerUI PlayerUI(string player, Transform parent)
        {
            Transform root = Editor.UIObject(player + "UI", parent).transform;
            EHPlayerUI ui = root.gameObject.AddComponent<EHPlayerUI>();
            ui.Set("CharacterPortrait", Editor.Image(player + "Portrait", root));
            // The name starts with an empty text key, and the TMP_Text on the same object is
            // stored next to it.
            EHLocalizedTextComponent name = Editor.LocalizedText(player + "Name", root, "");
            ui.Set("CharacterName", name);
            ui.Set("CharacterNameTextComponent", name.GetComponent<TMP_Text>());

            EHHealthBar health = Editor.UIObject(player + "HealthBar", root).AddComponent<EHHealthBar>();
            // The health bar holds three filled images, each wrapped by an EHSlider: health on
            // top, a trailing health image under it, and burst.
            health.Set("TopSliderBar", Slider(player + "Health", health.transform));
            health.Set("BottomSlider", Slider(player + "HealthTrail", health.transform));
            health.Set("BurstSlider", Slider(player + "Burst", health.transform));
            health.Set("MaxBurstSprite", Editor.Sprite("BurstFull"));
            health.Set("ChargingBurstSprite", Editor.Sprite("BurstCharging"));
            ui.Set("HealthBarDisplay", health);

            EHPlayerMeter meter = Editor.UIObject(player + "Meter", root).AddComponent<EHPlayerMeter>();
            meter.Set("MeterBackImage", Editor.Image(player + "MeterBack", meter.transform));
            meter.Set("MeterFrontImage", Filled(Editor.Image(player + "MeterFill", meter.transform)));
            meter.Set("MeterText", Editor.Text(player + "MeterLevel", meter.transform));
            // Five colors, from gray to red, are handed to the meter in this order.
            meter.Set("MeterColors", new[] { Color.gray, Color.cyan, Color.green, Color.yellow, Color.red });
            ui.Set("PlayerMeter", meter);

            EHRoundIconContainer rounds = Editor.UIObject(player + "Rounds", root).AddComponent<EHRoundIconContainer>();
            Sprite won = Editor.Sprite("RoundWon");
            Sprite notWon = Editor.Sprite("RoundNotWon");
            // The array length is the number of round icons, and TotalRounds is taken from it, so
            // changing this size changes both together.
            EHRoundIcon[] icons = new EHRoundIcon[2];
            for (int i = 0; i < icons.Length; i++)
            {
                // Objects are numbered from 1, as P1Round1 and P1Round2, and each icon starts with
                // the not-won sprite.
                icons[i] = Editor.Image(player + "Round" + (i + 1), rounds.transform, notWon).gameObject.AddComponent<EHRoundIcon>()
                    .Set("WinIcon", won)
                    .Set("LoseIcon", notWon);
            }
            rounds.Set("RoundIconList", icons);
            rounds.Set("TotalRounds", icons.Length);
            ui.Set("RoundIconContainer", rounds);

            GameObject combo = Editor.UIObject(player + "Combo", root);
            // The hit clip shows the combo count and damage texts for one second, then hides them.
            AnimationClip onHit = Shows(new AnimationClip { name = "OnHitAnimation", length = 1f }, player + "ComboCount", player + "ComboDamage");
            combo.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { onHit } };
            ui.Set("ComboCounter", combo.AddComponent<EHComboCounter>()
                .Set("ComboCountText", Editor.Text(player + "ComboCount", combo.transform))
                .Set("DamageText", Editor.Text(player + "ComboDamage", combo.transform))
                .Set("ComboBreakColor", Color.gray));

            GameObject notice = Editor.UIObject(player + "Notice", root);
            // The notice Animator is added here without a controller.
            notice.AddComponent<Animator>();
            ui.Set("EventNotice", notice.AddComponent<EHGameEventNotice>().Set("EventNoticeText", Editor.Text(player + "NoticeText", notice.transform)));
            return ui;
        }

        static EHSlider Slider(string name, Transform parent)
        {
            // The EHSlider sits on the filled image it drives, so its FillImage is its own
            // object's image.
            Image fill = Filled(Editor.Image(name, parent));
            return fill.gameObject.AddComponent<EHSlider>().Set("FillImage", fill);
        }

        static Image Filled(Image image)
        {
            // The Filled type is what lets the image's fill amount draw a partial bar.
            image.type = Image.Type.Filled;
            return image;
        }

        /** The overlay: the round and winner texts, the intro frames and the underlay; the pause menu and command list go in it. */
        /** A curve that holds its first value until the second key, as a key with no interpolation does. */
        static AnimationCurve Stepped(float time0, float value0, float time1, float value1)
        {
            // An infinite out-tangent on the first key and in-tangent on the second make the curve
            // a step: Stepped(0, 1, 1, 0) reads 1 for any time before 1 and 0 from 1 on.
            return new AnimationCurve(new Keyframe(time0, value0, 0f, float.PositiveInfinity), new Keyframe(time1, value1, float.PositiveInfinity, 0f));
        }

        /** The clip shows the named children for its length, then hides them. */
        static AnimationClip Shows(AnimationClip clip, params string[] paths)
        {
            // Each path gets its own curve on the GameObject's active flag, active at 0 and
            // inactive at the clip's length, so the length must be set before calling this.
            foreach (string path in paths)
            {
                clip.Curves.Add(new AnimationClipCurve { Path = path, Component = "GameObject", Field = "m_IsActive", Curve = Stepped(0f, 1f, clip.length, 0f) });
            }
            return clip;
        }

        static EHUIOverlay Overlay(Transform parent)
        {
            GameObject go = Editor.UIObject("Overlay", parent);
            // The overlay is its own Canvas with a CanvasScaler, shared by the pause menu, command
            // list and notice scenes placed under it.
            go.AddComponent<Canvas>();
            go.AddComponent<CanvasScaler>();
            Animator animator = go.AddComponent<Animator>();
            List<AnimationClip> clips = new List<AnimationClip>();
            // The clips are stored in this order, so clips[0] is GameIntro_Overlay and clips[1] is
            // RoundStart_Overlay; reordering the names would move the frame and round curves onto
            // other clips.
            foreach (string clip in new[] { "GameIntro_Overlay", "RoundStart_Overlay", "RoundEnd_Overlay", "RoundTransition_Overlay", "EndMatch_Overlay" })
            {
                clips.Add(new AnimationClip { name = clip, length = 1f });
            }
            // The game intro clip shows both intro frames for its one second; the round start clip
            // shows the round label and count.
            Shows(clips[0], "P1Frame", "P2Frame");
            Shows(clips[1], "RoundLabel", "RoundCount");
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips.ToArray() };
            EHUIOverlay overlay = go.AddComponent<EHUIOverlay>();
            overlay.Set("anim", animator);

            Transform root = go.transform;
            // The round label starts hidden; the round start clip shows it.
            Editor.LocalizedText("RoundLabel", root, "Gam_Round").gameObject.SetActive(false);
            overlay.Set("RoundCountText", Editor.Text("RoundCount", root));
            overlay.Set("CharFrames", new[] { CharFrame("P1Frame", root, false), CharFrame("P2Frame", root, true) });
            overlay.Set("WinnerText", Editor.LocalizedText("Winner", root, ""));
            Image underlay = Editor.Image("Underlay", root);
            // Black at half alpha, and hidden until something turns it on.
            underlay.color = new Color(0f, 0f, 0f, 0.5f);
            underlay.gameObject.SetActive(false);
            overlay.Set("UnderlayImage", underlay);
            return overlay;
        }

        static EHMatchIntroCharFrame CharFrame(string name, Transform parent, bool isPlayer2)
        {
            Transform root = Editor.UIObject(name, parent).transform;
            EHMatchIntroCharFrame frame = root.gameObject.AddComponent<EHMatchIntroCharFrame>();
            // The frame starts hidden; the game intro clip shows it by its name.
            root.gameObject.SetActive(false);
            // Only the second frame, P2Frame, is marked as player 2.
            frame.IsPlayer2 = isPlayer2;
            return frame
                .Set("CharacterPortrait", Editor.Image(name + "Portrait", root))
                .Set("CharacterNameText", Editor.LocalizedText(name + "Name", root, ""));
        }

        /** The pause menu: it starts active, as its Awake hides it, and sits in the overlay, which its Awake looks up. */
        static EHPauseScreen PauseScreen(Transform parent, bool training)
        {
            EHPauseScreen pause = Hud.Scene<EHPauseScreen>("PauseMenu", parent);
            pause.gameObject.SetActive(true);
            Transform root = pause.transform;
            Editor.LocalizedText("PauseTitle", root, "Pau_Title");
            pause.Set("PlayerText", Editor.Text("PausePlayer", root));
            pause.Set("MainMenuScene", Editor.Scene(MenuScenes.MainMenuScene));

            List<(string Key, string Handler)> entries = new List<(string Key, string Handler)>
            {
                ("Pau_Resume", nameof(EHPauseScreen.OnResumePressed)),
                ("Pau_Command", nameof(EHPauseScreen.OnCommandUIButtonPressed)),
                ("Pau_Settings", nameof(EHPauseScreen.OnSettingsPressed)),
                ("Pau_Quit", nameof(EHPauseScreen.OnQuitPressed)),
            };
            if (training)
            {
                // Inserting at index 2 gives the training menu Resume, Command, Training,
                // Settings, Quit; without training the order is Resume, Command, Settings, Quit.
                entries.Insert(2, ("Pau_Training", nameof(EHPauseScreen.OnTrainingSettingsPressed)));
            }
            // Buttons are appended to the list the pause screen already holds, so the list ends up
            // in the entries' order.
            List<EHSelectableUI> buttons = (List<EHSelectableUI>)pause.Get("SelectableUIList");
            foreach ((string key, string handler) in entries)
            {
                // The object is named from the part of the key after the first underscore,
                // "Pau_Resume" giving "Resume". A key without an underscore keeps its whole text,
                // since IndexOf returns -1.
                GameObject go = Editor.UIObject(key.Substring(key.IndexOf('_') + 1), root);
                go.AddComponent<Animator>();
                EHButton button = go.AddComponent<EHButton>();
                button.Set("UI_ButtonImage", go.AddComponent<Image>());
                button.Set("UI_ButtonText", Editor.LocalizedText("Label", go.transform, key));
                // The three events are created before the listener is added, so the pressed event
                // exists to hold it.
                button.OnButtonPressedEvent = new UnityEvent();
                button.OnButtonSelected = new UnityEvent();
                button.OnButtonDeselected = new UnityEvent();
                // The listener names the pause screen's method by string, taken with nameof so
                // that a renamed handler still matches.
                button.OnButtonPressedEvent.AddPersistentListener(pause, handler);
                go.AddComponent<EHLobbyButton>();
                buttons.Add(button);
            }
            pause.Set("PauseCursor", Editor.UIObject("PauseCursor", root).GetComponent<RectTransform>());
            pause.Set("Highlight", Editor.Image("Highlight", root));
            return pause;
        }

        /** The command list: a popup over the pause menu (so the pause menu keeps the player's input) with a segment per move. */
        static EHCommandScene CommandScene(Transform parent)
        {
            EHCommandScene commands = Hud.Scene<EHCommandScene>("CommandList", parent, true);
            Transform root = commands.transform;
            commands.Set("TitleTextComponent", Editor.LocalizedText("CommandTitle", root, ""));
            commands.Set("CharacterPortrait", Editor.Image("CommandPortrait", root));
            commands.Set("InputKey", Editor.UIObject("NextCharacterKey", root).AddComponent<EHUIInputKey>());
            GameObject scroll = Editor.UIObject("CommandScroll", root);
            // The scroll view's content is its child Content object's RectTransform.
            scroll.AddComponent<ScrollRect>().content = Editor.UIObject("Content", scroll.transform).GetComponent<RectTransform>();
            commands.Set("CommandScroll", scroll.GetComponent<ScrollRect>());
            // The segment prefab is taken from Cache under "CommandSegment" and built by
            // BuildCommandSegment in its own asset scope, not under this scene.
            commands.Set("SegmentPrefab", Cache.Get("CommandSegment", BuildCommandSegment));
            return commands;
        }

        static EHCommandSegment BuildCommandSegment()
        {
            using (Engine.AssetScope())
            {
                // The segment is created without a parent, as a standalone template.
                Transform root = Editor.UIObject("CommandSegment").transform;
                return root.gameObject.AddComponent<EHCommandSegment>()
                    .Set("CommandNameText", Editor.Text("Command", root))
                    .Set("CommandIcon", Editor.Image("Motion", root))
                    .Set("CharacterSprite", Editor.Image("Picture", root));
            }
        }
    }
}
