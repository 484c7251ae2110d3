// The title screen and the main menu with its credits page.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ProjectHolo.Assets
{
    /// <summary>
    /// Builds the splash and main menu scenes. Each Build method places a game instance whose HUD
    /// comes from Cache.Get, then places the scene's music. The HUD builders run inside
    /// Engine.AssetScope.
    /// </summary>
    public static class MenuScenes
    {
        /// <summary>
        /// GameScenes.Register registers these names and Editor.Scene looks them up. SplashScene is
        /// what Register returns as the first scene.
        /// </summary>
        public const string SplashScene = "SplashScreen";
        public const string MainMenuScene = "MainMenu";
        public const string OnlineMenuScene = "MainMenuOnline";

        public static void BuildSplash()
        {
            GameInstance.Place(new FWorldSettings { GameHUD = Cache.Get("SplashHUD", BuildSplashHud) });
            SceneMusic.Place("Title_Music");
        }

        public static void BuildMainMenu()
        {
            GameInstance.Place(new FWorldSettings { GameHUD = Cache.Get("MainMenuHUD", BuildMainMenuHud) });
            SceneMusic.Place("MainMenu_Music");
        }

        static EHSplashScreenHUD BuildSplashHud()
        {
            EHSplashScreenHUD splashHud;
            // The whole HUD is built inside the scope, and the using block disposes it before the
            // HUD is returned.
            using (Engine.AssetScope())
            {
                splashHud = Hud.Create<EHSplashScreenHUD>("SplashScreenHUD");
                Transform root = splashHud.transform;
                Editor.LocalizedText("Title", root, "Spl_Title");
                EHLocalizedTextComponent start = Editor.LocalizedText("PressStart", root, "Spl_Start");
                Animator startAnimator = start.gameObject.AddComponent<Animator>();
                // The start prompt's animator gets a controller holding one 0.3-second clip named
                // SplashStartLoad. That animator is what the HUD receives as StartButtonAnimator.
                startAnimator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "SplashStartLoad", length = 0.3f } } };
                splashHud.Set("StartButtonAnimator", startAnimator);
                splashHud.Set("MainMenuScene", Editor.Scene(MainMenuScene));
                FadeIn("Fade", root);
            }
            return splashHud;
        }

        /** A full-screen black image that fades in before a scene change. */
        public static EHFadeInUI FadeIn(string name, Transform parent)
        {
            Image image = Editor.Image(name, parent);
            // Alpha starts at 0, so the black image is invisible until its alpha is raised.
            image.color = new Color(0f, 0f, 0f, 0f);
            // Callers keep the returned EHFadeInUI in fields such as fadeInUI or FadeInUI.
            return image.gameObject.AddComponent<EHFadeInUI>().Set("FadeoutImage", image);
        }

        static EHLobbyHUD BuildMainMenuHud()
        {
            EHLobbyHUD mainMenuHud;
            using (Engine.AssetScope())
            {
                mainMenuHud = Hud.Create<EHLobbyHUD>("MainMenuHUD");
                Transform root = mainMenuHud.transform;
                EHMainMenuScene menu = Hud.Scene<EHMainMenuScene>("MainMenu", root);
                // Hud.Scene makes pages hidden, so the first page is switched on here as well as
                // being set as InitialScene.
                menu.gameObject.SetActive(true);
                Transform page = menu.transform;
                Editor.LocalizedText("Title", page, "Men_Title");

                (string Key, string Handler)[] entries =
                {
                    ("Men_Local", nameof(EHMainMenuScene.OnLocalGamePressed)),
                    ("Men_Training", nameof(EHMainMenuScene.OnTrainingGamePressed)),
                    ("Men_Online", nameof(EHMainMenuScene.OnOnlinePressed)),
                    ("Men_Settings", nameof(EHMainMenuScene.OnSettingsPressed)),
                    ("Men_Exit", nameof(EHMainMenuScene.OnExitGamePressed)),
                };
                // Each entry pairs a localisation key with the name of an EHMainMenuScene handler.
                // The key also yields the description and the icon: "Men_Local" gives
                // "Men_Local_Desc" and the sprite "Men_Local_Icon".
                List<EHSelectableUI> buttons = (List<EHSelectableUI>)menu.Get("SelectableUIList");
                // The array takes the SelectableOptionData field's element type, so option i
                // describes button i.
                System.Array options = Editor.NewArrayOfFieldType(menu, "SelectableOptionData", entries.Length);
                for (int i = 0; i < entries.Length; i++)
                {
                    buttons.Add(LobbyButton(entries[i].Key, page, menu, entries[i].Handler));
                    // This requires the element type to have a public parameterless constructor or
                    // to be a value type.
                    object option = System.Activator.CreateInstance(options.GetType().GetElementType());
                    Editor.Set(option, "OptionText", new FText(entries[i].Key + "_Desc"));
                    Editor.Set(option, "OptionImage", Editor.Sprite(entries[i].Key + "_Icon"));
                    options.SetValue(option, i);
                }
                // The vertical links wrap around. With five buttons, button 0's North is (0+5-1)%5
                // = 4 (Exit), and button 4's South is (4+1)%5 = 0 (Local). Adding Count before
                // subtracting keeps the index from going negative.
                for (int i = 0; i < buttons.Count; i++)
                {
                    // Every button in the list comes from LobbyButton, so the cast holds. Any
                    // other EHSelectableUI added before this loop would throw here.
                    Link((EHButtonLobby)buttons[i], "North", buttons[(i + buttons.Count - 1) % buttons.Count]);
                    Link((EHButtonLobby)buttons[i], "South", buttons[(i + 1) % buttons.Count]);
                }
                menu.Set("SelectableOptionData", options);
                menu.Set("SelectionDescText", Editor.LocalizedText("Description", page, ""));
                menu.Set("OptionIcon", Editor.Image("OptionIcon", page));
                menu.Set("OnlineLobbyScene", Editor.Scene(OnlineMenuScene));
                menu.Set("OnBackScene", Editor.Scene(SplashScene));
                mainMenuHud.Set("VersionText", Editor.Text("Version", page));
                mainMenuHud.InitialScene = menu;

                // The credits page is a popup that is not switched on; it is reached through its
                // "Credits" row in the scenes table.
                EHCreditsScene credits = Hud.Scene<EHCreditsScene>("Credits", root, true);
                Editor.LocalizedText("CreditsTitle", credits.transform, "Cre_Title");
                Editor.LocalizedText("CreditsText", credits.transform, "Cre_Text");
                Hud.AddScene(mainMenuHud, "Credits", credits);
                // The settings and controller select pages follow credits, so the table's rows
                // keep this order.
                SettingsScenes.AddTo(mainMenuHud);
                LocalVersusScenes.AddTo(mainMenuHud);
            }
            return mainMenuHud;
        }

        /** A menu button: its label, an animator with the "Selected" bool, and the handler the editor wires to it. */
        internal static EHButtonLobby LobbyButton(string key, Transform parent, Object handlerTarget, string handler)
        {
            // The object is named after the part of the key following the first underscore, so
            // "Men_Local" gives "Local". A key with no underscore keeps its whole text, since
            // IndexOf returns -1 and Substring(0) is taken.
            GameObject go = Editor.UIObject(key.Substring(key.IndexOf('_') + 1), parent);
            go.AddComponent<Animator>();
            Image image = go.AddComponent<Image>();
            EHButtonLobby button = go.AddComponent<EHButtonLobby>();
            button.Set("UI_ButtonImage", image);
            button.Set("UI_ButtonText", Editor.LocalizedText("Label", go.transform, key));
            // All three events are created fresh, but only the pressed event gets a listener.
            button.OnButtonPressedEvent = new UnityEvent();
            button.OnButtonSelected = new UnityEvent();
            button.OnButtonDeselected = new UnityEvent();
            // The handler is bound by method name on handlerTarget; the call sites pass it through
            // nameof, so a rename stays in step.
            button.OnButtonPressedEvent.AddPersistentListener(handlerTarget, handler);
            // Starts with an empty array of the field's own type; Link grows it one element at a
            // time.
            button.Set("ConnectedButtons", Editor.NewArrayOfFieldType(button, "ConnectedButtons", 0));
            return button;
        }

        /// <summary>
        /// Copies the links into a new array one element longer and writes the new node at the old
        /// length. The node may have a non-public constructor. The direction must exactly match a
        /// name of the node's Direction enum, such as "North", or Enum.Parse throws.
        /// </summary>
        static void Link(EHButtonLobby button, string direction, EHSelectableUI target)
        {
            System.Array links = (System.Array)button.Get("ConnectedButtons");
            System.Type nodeType = links.GetType().GetElementType();
            object node = System.Activator.CreateInstance(nodeType, true);
            Editor.Set(node, "Direction", System.Enum.Parse(nodeType.GetField("Direction").FieldType, direction));
            Editor.Set(node, "SelectableUI", target);
            System.Array grown = System.Array.CreateInstance(nodeType, links.Length + 1);
            links.CopyTo(grown, 0);
            grown.SetValue(node, links.Length);
            button.Set("ConnectedButtons", grown);
        }
    }
}
