// The character select scene: its camera, the two character previews and its HUD with the character select page (the
// character grid, each player's info, colour and controls screen) and the stage select page.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using VeldeTra.ProjectHolo.UI;

namespace ProjectHolo.Assets
{
    /// <summary>
    /// Builds the character select scene and the parts OnlineScenes reuses, namely Preview and
    /// ControlsScreen. The HUD carries the character select page as its first scene and the stage
    /// select page as a table entry.
    /// </summary>
    public static class SelectScenes
    {
        public const string CharacterSelectScene = "CharacterSelect";
        /// <summary>
        /// StageSelect appends this id as one more button after the stages of
        /// EHNetworkContants.StageTypes.
        /// </summary>
        public const string RandomStageId = "random";

        /** The rows of a player's controls screen: the in-match action, its binding (0: the player's device's) and its label. */
        static readonly (string Action, int Binding, string Key)[] ControlRows =
        {
            ("Move", 2, "Reb_Up"),
            ("Move", 3, "Reb_Down"),
            ("Move", 4, "Reb_Left"),
            ("Move", 5, "Reb_Right"),
            ("Light", 0, "Reb_Light"),
            ("Medium", 0, "Reb_Medium"),
            ("Heavy", 0, "Reb_Heavy"),
            ("Special", 0, "Reb_Special"),
            ("Grab", 0, "Reb_Grab"),
            ("Dash", 0, "Reb_Dash"),
            ("Burst", 0, "Reb_Burst"),
        };

        /// <summary>
        /// The camera comes first, then one preview per side, then the game instance with its HUD
        /// from Cache.Get, then the music. The online lobby repeats this pattern with only preview
        /// 0.
        /// </summary>
        public static void BuildCharacterSelect()
        {
            GameObject camera = Editor.Object("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            for (int i = 0; i < 2; i++)
            {
                Preview(i);
            }
            GameInstance.Place(new FWorldSettings { GameHUD = Cache.Get("CharacterSelectHUD", BuildCharacterSelectHud) });
            SceneMusic.Place("CharacterSelect_Music");
        }

        /** A player's character on the stage behind the menu: it plays "<id>_Idle" and takes the picked colour. */
        internal static void Preview(int index)
        {
            // Index 0 is placed at x = -4 and any other index at x = 4.
            GameObject go = Editor.Object("Player" + (index + 1) + "Preview");
            go.transform.position = new Vector3(index == 0 ? -4f : 4f, 0f, 0f);
            List<AnimationClip> clips = new List<AnimationClip>();
            // Makes one one-second idle clip per character id; for an id x the clip is named
            // "x_Idle".
            foreach (string id in DataTables.CharacterIds)
            {
                clips.Add(new AnimationClip { name = id + "_Idle", length = 1f });
            }
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips.ToArray() };
            go.AddComponent<AudioSource>();
            go.AddComponent<EHCharacterPalette>();
            // playerIndex is the same index that picks the side, so preview 0 is player 1's.
            go.AddComponent<EHCharacterPreview>().Set("playerIndex", index);

            GameObject sprite = Editor.Object("P" + (index + 1) + "Character", go.transform);
            // The child of index 1 gets a negative x scale, which mirrors it so the two sprites
            // face opposite ways.
            sprite.transform.localScale = new Vector3(index == 0 ? 1f : -1f, 1f, 1f);
            SpriteRenderer renderer = sprite.AddComponent<SpriteRenderer>();
            renderer.sprite = Editor.Sprite("CharacterPreview");
            renderer.material = new Material { name = "PaletteSwap" };
        }

        static EHBaseHUD BuildCharacterSelectHud()
        {
            EHBaseHUD hud;
            using (Engine.AssetScope())
            {
                // The HUD is the plain EHBaseHUD type, so the pages carry the behaviour.
                hud = Hud.Create<EHBaseHUD>("CharacterSelectHUD");
                Transform root = hud.transform;
                EHCharacterSelectScene select = Hud.Scene<EHCharacterSelectScene>("CharacterSelect", root);
                Transform page = select.transform;
                select.Set("TitleText", Editor.LocalizedText("Title", page, "Chs_Title").GetComponent<TMP_Text>());

                // Icons join the page's selectable list in DataTables.CharacterIds order, the same
                // order Preview uses for its clips.
                List<EHSelectableUI> icons = (List<EHSelectableUI>)select.Get("SelectableUIList");
                foreach (string id in DataTables.CharacterIds)
                {
                    icons.Add(CharacterIcon(id, page));
                }
                // These are two extra UI controllers, one per player and both children of the
                // page. Hud.UIController leaves them disabled, and they are separate from the
                // HUD's own UIPlayerController.
                select.Set("PlayerControllers", new List<EHUIController>
                {
                    Hud.UIController("Player1Controller", page),
                    Hud.UIController("Player2Controller", page),
                });

                // The info canvas gets its CanvasScaler now, but its Canvas is only added when it
                // is stored in CharacterInfoCanvas, after both info panels are its children.
                GameObject infoCanvas = Editor.UIObject("CharacterInfoCanvas", page);
                infoCanvas.AddComponent<CanvasScaler>();
                List<EHCharacterSelectInfo> infos = new List<EHCharacterSelectInfo>();
                for (int i = 0; i < 2; i++)
                {
                    infos.Add(CharacterInfo(i, infoCanvas.transform));
                }
                select.Set("CharacterInfoCanvas", infoCanvas.AddComponent<Canvas>());
                select.Set("CharacterInfoList", infos);
                select.Set("OnBackLevelToLoad", Editor.Scene(MenuScenes.MainMenuScene));
                select.Set("FadeInUI", MenuScenes.FadeIn("Fade", page));
                hud.InitialScene = select;

                // The select page is only InitialScene, while stage select is reached by its
                // "StageSelect" row.
                Hud.AddScene(hud, "StageSelect", StageSelect(root));
            }
            return hud;
        }

        /// <summary>
        /// Upper-cases the first character with the current culture and keeps the rest, so "abc"
        /// becomes "Abc". An empty id throws because id[0] is out of range.
        /// </summary>
        static string Title(string id)
        {
            return char.ToUpper(id[0]) + id.Substring(1);
        }

        /** A character in the grid: its portrait, the lock, the highlight and the "P1" / "P2" marks of the players on it. */
        static EHCharacterIcon CharacterIcon(string id, Transform parent)
        {
            GameObject go = Editor.UIObject(Title(id) + "Icon", parent);
            EHCharacterIcon icon = go.AddComponent<EHCharacterIcon>();
            icon.CharacterId = id;
            icon.Set("Image_CharacterPortrait", Editor.Image("Portrait", go.transform));
            icon.Set("LockIcon", Editor.Image("Lock", go.transform, Editor.Sprite("Lock")));
            icon.Set("HighlightIcon", Editor.Image("Highlight", go.transform));
            // Both marks are stored in PlayerText, then read back through Get and hidden, so each
            // icon starts with neither mark showing.
            icon.Set("PlayerText", new TMP_Text[]
            {
                Editor.Text("P1", go.transform, "P1"),
                Editor.Text("P2", go.transform, "P2"),
            });
            foreach (TMP_Text mark in (TMP_Text[])icon.Get("PlayerText"))
            {
                mark.gameObject.SetActive(false);
            }
            return icon;
        }

        /** A player's side of the screen: the character's name and portrait, the colour, "Ready", the hint and the controls. */
        static EHCharacterSelectInfo CharacterInfo(int index, Transform parent)
        {
            // Index 0 gives "Player1Info" and the label key "Con_Player1", the same keys the
            // controller select panels use.
            GameObject go = Editor.UIObject("Player" + (index + 1) + "Info", parent);
            EHCharacterSelectInfo info = go.AddComponent<EHCharacterSelectInfo>();
            Editor.LocalizedText("Player", go.transform, "Con_Player" + (index + 1));
            // The name text is built with a blank key.
            info.Set("CharacterName", Editor.LocalizedText("CharacterName", go.transform, ""));

            GameObject portraitObject = Editor.UIObject("Portrait", go.transform);
            portraitObject.AddComponent<Animator>();
            EHCharacterPortrait portrait = portraitObject.AddComponent<EHCharacterPortrait>();
            portrait.Set("CharacterPortaitImage", Editor.Image("PortraitImage", portraitObject.transform));
            portrait.Set("LockedText", Editor.LocalizedText("Locked", portraitObject.transform, "Chs_Locked").GetComponent<TMP_Text>());
            info.Set("CharacterPortraitGroup", portrait);

            GameObject colourObject = Editor.UIObject("Colour", go.transform, false);
            // The colour animator holds two 0.2-second clips, named for a colour step up and a
            // step down.
            colourObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[]
                {
                    new AnimationClip { name = "CharacterColorIncrement", length = 0.2f },
                    new AnimationClip { name = "CharacterColorDecrement", length = 0.2f },
                },
            };
            Editor.LocalizedText("ColourLabel", colourObject.transform, "Chs_Colour");
            EHCharacterColorSelect colour = colourObject.AddComponent<EHCharacterColorSelect>();
            colour.Set("ColorSelectionText", Editor.Text("ColourNumber", colourObject.transform));
            info.Set("CharacterColorSelect", colour);

            TMP_Text ready = Editor.LocalizedText("Ready", go.transform, "Chs_Ready").GetComponent<TMP_Text>();
            // The Ready text is switched off at build time.
            ready.gameObject.SetActive(false);
            info.Set("ReadyText", ready);

            GameObject rebindHint = Editor.UIObject("RebindHint", go.transform);
            Editor.LocalizedText("Label", rebindHint.transform, "Chs_Rebind");
            // RebindContextAction stores the hint's RectTransform, not its text.
            info.Set("RebindContextAction", rebindHint.GetComponent<RectTransform>());
            // Each info gets its own controls screen, built with the same index.
            info.Set("PlayerRebindScreen", ControlsScreen(index, go.transform));
            return info;
        }

        /** A player's controls screen: a row for each rebindable action with its key, and the popup that waits for a key. */
        internal static EHUIControllerBindingScreen ControlsScreen(int index, Transform parent)
        {
            // CharacterInfo calls this with index 0 or 1 and the online pages with 0. The index
            // reaches only the glyphs, through InputKey.
            GameObject go = Editor.UIObject("Controls", parent, false);
            EHUIControllerBindingScreen screen = go.AddComponent<EHUIControllerBindingScreen>();
            Editor.LocalizedText("ControlsTitle", go.transform, "Reb_Title");
            Editor.LocalizedText("ControlsHint", go.transform, "Reb_Hint");

            // The actions of the game's .inputactions asset that the rows point at.
            HoloGameInput gameActions = Cache.Get("HoloGameInput", () => new HoloGameInput());
            // Rows follow ControlRows' order: the four Move parts, then the seven button actions.
            List<EHUIControllerBind> rows = new List<EHUIControllerBind>();
            foreach ((string action, int binding, string key) in ControlRows)
            {
                // The row name drops the key's prefix, so "Reb_Up" becomes "Up".
                GameObject row = Editor.UIObject(key.Substring(key.IndexOf('_') + 1), go.transform);
                EHUIControllerBind bind = row.AddComponent<EHUIControllerBind>();
                // FindAction looks the action up by name in the game's asset, so ControlRows'
                // action names must match actions there.
                bind.Set("ActionToBind", InputActionReference.Create(gameActions.asset.FindAction(action)));
                // SelectedBinding is ControlRows' index into the action's bindings. Move's Up,
                // Down, Left and Right use indexes 2 to 5, so those parts must sit at those
                // positions in the asset.
                bind.Set("SelectedBinding", binding);
                bind.Set("UI_ButtonText", Editor.LocalizedText("Label", row.transform, key));
                // A Move part's glyph would show the whole stick or composite, so only the buttons have one.
                if (binding == 0)
                {
                    // Only rows with binding 0 get a glyph. With the rows above, that is the seven
                    // button actions; the four Move parts get none.
                    bind.Set("UIInputKeyIcon", InputKey(index, row.transform));
                }
                rows.Add(bind);
            }
            screen.Set("ControllerBinds", rows);

            // Each screen gets its own popup, made with the same false flag as the screen. The
            // popup's action text starts blank.
            GameObject popupObject = Editor.UIObject("RebindPopup", go.transform, false);
            Editor.LocalizedText("Prompt", popupObject.transform, "Reb_Press");
            EHUIControlRebindPopup popup = popupObject.AddComponent<EHUIControlRebindPopup>();
            popup.Set("RebindInputText", Editor.LocalizedText("Action", popupObject.transform, ""));
            screen.Set("PopupBindingScreen", popup);
            return screen;
        }

        /** The glyph of a binding on the player's device: a key cap with the key's name, or a gamepad button's sprite. */
        static EHUIInputKey InputKey(int playerIndex, Transform parent)
        {
            // The glyph's image shows DefaultSprite, the key cap shared with InputBindings, and a
            // child text holds the key's name.
            Image image = Editor.Image("Glyph", parent);
            EHUIInputKey key = image.gameObject.AddComponent<EHUIInputKey>();
            // DefaultPlayerIndex is the index passed to ControlsScreen.
            key.Set("DefaultPlayerIndex", playerIndex);
            key.Set("KeybindImage", image);
            key.Set("Text", Editor.Text("Key", image.transform));
            key.Set("DefaultSprite", InputBindings.GetKeyCap());
            return key;
        }

        /** The stage select page: a button for each stage of the world table and one for a random stage. */
        static EHStageSelectScene StageSelect(Transform parent)
        {
            EHStageSelectScene stageSelect = Hud.Scene<EHStageSelectScene>("StageSelect", parent);
            Transform page = stageSelect.transform;
            Editor.LocalizedText("Title", page, "Stg_Title");
            stageSelect.Set("StagePreivewImage", Editor.Image("StagePreview", page));
            stageSelect.Set("StageNameText", Editor.LocalizedText("StageName", page, ""));

            List<EHSelectableUI> buttons = (List<EHSelectableUI>)stageSelect.Get("SelectableUIList");
            // Buttons follow EHNetworkContants.StageTypes order, the same list GameScenes
            // registers stage scenes from. The random button is appended last.
            foreach (string id in EHNetworkContants.StageTypes)
            {
                buttons.Add(StageButton(id, page));
            }
            buttons.Add(StageButton(RandomStageId, page));
            stageSelect.Set("FadeInUI", MenuScenes.FadeIn("Fade", page));
            return stageSelect;
        }

        static EHStageSelectButton StageButton(string stageId, Transform parent)
        {
            // The object is named by Title, so "random" becomes "Random".
            GameObject go = Editor.UIObject(Title(stageId), parent);
            go.AddComponent<Animator>();
            Image image = go.AddComponent<Image>();
            EHStageSelectButton button = go.AddComponent<EHStageSelectButton>();
            // stageId is the only per-stage value set here; no sprite is assigned to the button's
            // Image.
            button.Set("stageId", stageId);
            button.Set("UI_ButtonImage", image);
            return button;
        }
    }
}
