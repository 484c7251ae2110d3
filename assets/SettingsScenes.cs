// The settings page that the main menu and the pause menu push as "Settings": the three volumes, full screen,
// resolution, display and language, each row bound to the user settings, and the highlight that follows the selection.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ProjectHolo.Assets
{
    public static class SettingsScenes
    {
        const float RowHeight = 60f;

        public static void AddTo(EHBaseHUD hud)
        {
            EHSettingsMenu menu = Hud.Scene<EHSettingsMenu>("Settings", hud.transform);
            Transform page = menu.transform;
            Editor.LocalizedText("Title", page, "Set_Title");
            menu.Set("HighlightImage", Editor.Image("Highlight", page));
            menu.Set("SelectableUIToDisable", new EHSelectableSettingsUI[0]);

            List<EHSelectableUI> rows = (List<EHSelectableUI>)menu.Get("SelectableUIList");
            rows.Add(Slider("MasterVolume", page, "Set_Master"));
            rows.Add(Slider("MusicVolume", page, "Set_Music"));
            rows.Add(Slider("SoundFXVolume", page, "Set_SoundFx"));
            rows.Add(Toggle("FullScreen", page, "Set_FullScreen"));
            rows.Add(Option("Resolution", page, "Set_Resolution"));
            rows.Add(Option("ActiveDisplay", page, "Set_Display"));
            rows.Add(Option("Language", page, "Set_Language"));
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].transform.localPosition = new Vector3(0f, -RowHeight * i, 0f);
            }

            Hud.AddScene(hud, "Settings", menu);
        }

        /** A row with its localized title; the setting it binds is the value of the row's private enum. */
        static T Row<T>(string setting, Transform parent, string titleKey) where T : EHSelectableSettingsUI
        {
            GameObject go = Editor.UIObject(setting, parent);
            T row = go.AddComponent<T>();
            row.Set("SettingType", System.Enum.Parse(row.Get("SettingType").GetType(), setting));
            row.Set("TitleText", Editor.LocalizedText("Title", go.transform, titleKey).GetComponent<TMPro.TMP_Text>());
            row.Set("ExcludePlatform", new List<RuntimePlatform>());
            return row;
        }

        /** A volume from 0 to 10: its number and a filled bar. */
        static EHSettingsSlider Slider(string setting, Transform parent, string titleKey)
        {
            EHSettingsSlider row = Row<EHSettingsSlider>(setting, parent, titleKey);
            row.Set("SliderValueText", Editor.Text("Value", row.transform));
            Image fill = Editor.Image("Bar", row.transform);
            fill.type = Image.Type.Filled;
            EHSlider slider = fill.gameObject.AddComponent<EHSlider>();
            slider.OnValueChanged = new UnityEvent<int>();
            slider.Set("FillImage", fill);
            slider.Set("MinValue", 0);
            slider.Set("MaxValue", 10);
            row.Set("Slider", slider);
            row.Set("MinValue", 0);
            row.Set("MaxValue", 10);
            return row;
        }

        /** On or off, shown by the toggle's sprite; Submit flips it through its button. */
        internal static EHSettingsToggle Toggle(string setting, Transform parent, string titleKey)
        {
            EHSettingsToggle row = Row<EHSettingsToggle>(setting, parent, titleKey);
            Image image = Editor.Image("Toggle", row.transform, Editor.Sprite("Off"));
            EHButton button = image.gameObject.AddComponent<EHButton>();
            button.OnButtonPressedEvent = new UnityEvent();
            button.OnButtonSelected = new UnityEvent();
            button.OnButtonDeselected = new UnityEvent();
            row.Set("Button", button);
            row.Set("ToggleImage", image);
            row.Set("SpriteOptionOn", Editor.Sprite("On"));
            row.Set("SpriteOptionOff", Editor.Sprite("Off"));
            return row;
        }

        /** One of a list, shown by its text between two arrows; left and right cycle it. */
        internal static EHSettingsOption Option(string setting, Transform parent, string titleKey)
        {
            EHSettingsOption row = Row<EHSettingsOption>(setting, parent, titleKey);
            row.Set("Frame", Editor.Image("Frame", row.transform));
            row.Set("LeftArrow", Editor.Image("LeftArrow", row.transform));
            row.Set("OptionText", Editor.LocalizedText("Value", row.transform, ""));
            row.Set("RightArrow", Editor.Image("RightArrow", row.transform));
            return row;
        }
    }
}
