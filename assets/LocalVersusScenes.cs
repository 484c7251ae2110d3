// Local versus: controller select, character select and stage select pages, the game scene and the stages.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace ProjectHolo.Assets
{
    public static class LocalVersusScenes
    {
        /** The controller select page that the main menu's local and training entries push: each device takes a side. */
        public static void AddTo(EHBaseHUD hud)
        {
            EHControllerSelectMenu menu = Hud.Scene<EHControllerSelectMenu>("ControllerSelect", hud.transform);
            Transform page = menu.transform;
            menu.gameObject.AddComponent<PlayerInput>().actions = Hud.GetUIActions();
            Editor.LocalizedText("Title", page, "Con_Title");
            Editor.LocalizedText("Hint", page, "Con_Hint");

            List<EHControllerPlayerPanel> panels = new List<EHControllerPlayerPanel>();
            for (int i = 0; i < 2; i++)
            {
                panels.Add(PlayerPanel(i, page));
            }
            RectTransform pivot = Editor.UIObject("ControllerPivot", page).GetComponent<RectTransform>();
            pivot.anchoredPosition = new Vector2(0f, 100f);

            menu.Set("ControllerTemplate", ControllerIcon());
            menu.Set("PlayerPanels", panels);
            menu.Set("ControllerStartingPivot", pivot);
            menu.Set("CharacterSelectSceneToLoad", Editor.Scene(SelectScenes.CharacterSelectScene));
            menu.Set("fadeInUI", MenuScenes.FadeIn("Fade", page));
            Hud.AddScene(hud, "ControllerSelect", menu);
        }

        /** A side's panel: its label, the "CPU" text shown while no device holds it, and where a device's icon goes. */
        static EHControllerPlayerPanel PlayerPanel(int index, Transform parent)
        {
            Image background = Editor.Image("Player" + (index + 1), parent);
            Editor.LocalizedText("Label", background.transform, "Con_Player" + (index + 1));
            TMP_Text cpu = Editor.LocalizedText("CPU", background.transform, "Con_CPU").GetComponent<TMP_Text>();
            RectTransform position = Editor.UIObject("ControllerPosition", background.transform).GetComponent<RectTransform>();
            position.anchoredPosition = new Vector2(index == 0 ? -400f : 400f, 0f);

            EHControllerPlayerPanel panel = background.gameObject.AddComponent<EHControllerPlayerPanel>();
            panel.Set("BackgroundPanel", background);
            panel.Set("CPUText", cpu);
            panel.Set("ControllerPosition", position);
            return panel;
        }

        /** The icon prefab spawned for each device: its number and the arrows to the sides it can still take. */
        static EHControllerIcon ControllerIcon()
        {
            GameObject go = Editor.UIObject("Controller");
            EHControllerIcon icon = go.AddComponent<EHControllerIcon>();
            icon.Set("ControllerNumberText", Editor.Text("Number", go.transform));
            icon.Set("LeftArrow", Editor.Image("LeftArrow", go.transform, Editor.Sprite("ArrowLeft")));
            icon.Set("RightArrow", Editor.Image("RightArrow", go.transform, Editor.Sprite("ArrowRight")));
            return icon;
        }
    }
}
