// Online play: the online lobby scene "MainMenuOnline" (the network manager with its transport and player prefab, the
// character preview and the lobby HUD with the online menu and its Notice, MatchWait, CharacterSelect and ControllerBind
// pages) and the networked game scene "BaseGameNetworked".
using System.Collections.Generic;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectHolo.Assets
{
    public static class OnlineScenes
    {
        public static void BuildOnlineMenu()
        {
            GameObject camera = Editor.Object("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            SelectScenes.Preview(0);
            NetworkManager();
            GameInstance.Place(new FWorldSettings { GameHUD = Cache.Get("OnlineLobbyHUD", BuildLobbyHud) });
            SceneMusic.Place("Online_Music");
        }

        /** The network manager of the scene, with its transport and the player prefab; it stays across scene loads. */
        static void NetworkManager()
        {
            GameObject go = Editor.Object("NetworkManager");
            go.AddComponent<UnityTransport>();
            go.AddComponent<EHNetworkManager>().PlayerPrefab = Cache.Get("NetworkedPlayer", BuildNetworkedPlayer);
        }

        static GameObject BuildNetworkedPlayer()
        {
            using (Engine.AssetScope())
            {
                GameObject go = Editor.Object("NetworkedPlayer");
                go.AddComponent<EHNetworkedPlayer>();
                return go;
            }
        }

        static EHNetworkedLobbyHUD BuildLobbyHud()
        {
            EHNetworkedLobbyHUD hud;
            using (Engine.AssetScope())
            {
                hud = Hud.Create<EHNetworkedLobbyHUD>("OnlineLobbyHUD");
                Transform root = hud.transform;
                hud.Set("GameStatText", Editor.Text("GameStats", root));

                EHNetworkMainMenu menu = Hud.Scene<EHNetworkMainMenu>("OnlineMenu", root);
                menu.gameObject.SetActive(true);
                Transform page = menu.transform;
                Editor.LocalizedText("Title", page, "Mul_Title");
                List<EHSelectableUI> buttons = (List<EHSelectableUI>)menu.Get("SelectableUIList");
                buttons.Add(MenuScenes.LobbyButton("Mul_Quick", page, menu, nameof(EHNetworkMainMenu.OnQuickMatchButtonPressed)));
                buttons.Add(MenuScenes.LobbyButton("Mul_Character", page, menu, nameof(EHNetworkMainMenu.OnChangeCharacterButtonPressed)));
                buttons.Add(MenuScenes.LobbyButton("Mul_Back", page, menu, nameof(EHNetworkMainMenu.OnReturnToLobbyButtonPressed)));
                Editor.LocalizedText("Hint", page, "Mul_Hint");
                menu.Set("LobbyScene", Editor.Scene(MenuScenes.MainMenuScene));
                hud.InitialScene = menu;

                Hud.AddScene(hud, "Notice", Notice(root));
                Hud.AddScene(hud, "MatchWait", MatchWait(root));
                Hud.AddScene(hud, "CharacterSelect", CharacterSelect(root));
                Hud.AddScene(hud, "ControllerBind", ControllerBind(root));
            }
            return hud;
        }

        /** A popup with one message (signing in, searching, a player joined); it cannot be backed out of. */
        internal static EHNetworkMessage Notice(Transform parent)
        {
            EHNetworkMessage notice = Hud.Scene<EHNetworkMessage>("Notice", parent, true);
            notice.Set("MessageText", Editor.LocalizedText("Message", notice.transform, ""));
            return notice;
        }

        /** The host's wait for an opponent; Cancel leaves the lobby. */
        static EHNetworkWaitingForMatch MatchWait(Transform parent)
        {
            EHNetworkWaitingForMatch wait = Hud.Scene<EHNetworkWaitingForMatch>("MatchWait", parent, true);
            Editor.LocalizedText("Message", wait.transform, "Mul_Wait");
            Editor.LocalizedText("Hint", wait.transform, "Mul_WaitHint");
            return wait;
        }

        /** The online character and its colour, kept in the settings when the page is left. */
        static EHNetworkSelectCharacterScene CharacterSelect(Transform parent)
        {
            EHNetworkSelectCharacterScene select = Hud.Scene<EHNetworkSelectCharacterScene>("CharacterSelect", parent);
            Transform page = select.transform;
            Editor.LocalizedText("Title", page, "Mul_ChsTitle");
            select.Set("HighlightImage", Editor.Image("Highlight", page));
            EHSettingsOption character = SettingsScenes.Option("OnlineCharacter", page, "Mul_ChsCharacter");
            EHSettingsOption colour = SettingsScenes.Option("OnlineColor", page, "Mul_ChsColour");
            colour.transform.localPosition = new Vector3(0f, -60f, 0f);
            List<EHSelectableUI> rows = (List<EHSelectableUI>)select.Get("SelectableUIList");
            rows.Add(character);
            rows.Add(colour);
            select.Set("CharacterSelect", character);
            select.Set("ColorSelect", colour);
            return select;
        }

        /** The online controls: the controls screen that keeps its keys in the settings' online bindings. */
        static EHNetworkControllerBind ControllerBind(Transform parent)
        {
            EHNetworkControllerBind bind = Hud.Scene<EHNetworkControllerBind>("ControllerBind", parent);
            EHUIControllerBindingScreen screen = SelectScenes.ControlsScreen(0, bind.transform);
            screen.Set("IsOnlineConfig", true);
            bind.Set("ControllerBindingScreen", screen);
            return bind;
        }
    }
}
