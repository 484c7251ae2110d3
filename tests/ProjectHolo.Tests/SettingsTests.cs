/*
 * Drives the real game through GameSession's typed key and pad script, then reads the printed
 * screen text, the audio mixer and Screen to check the settings page end to end. Each test first
 * types ToSettings to reach the page from the main menu. The restart test reuses one data
 * directory across three sessions, so each session reads the file the one before it left. The
 * mixer is read back through the game user settings object, so a value only passes if it reached
 * the real mixer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProjectHolo.Assets;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/** The settings page from the main menu: change the settings, keep them over a restart, stop the volumes at their ends. */
public class SettingsTests
{
    /// <summary>
    /// Enter at the title, 90 frames for the main menu, then three rows down and Enter to open the
    /// settings entry; the trailing two-frame wait lets the page draw before it is read.
    /// </summary>
    const string ToSettings = "press enter\nwait 90\npress downArrow\npress downArrow\npress downArrow\npress enter\nwait 2";

    /// <summary>
    /// Returns the value of an exposed mixer parameter, in decibels. The test fails if the mixer
    /// does not expose the name.
    /// </summary>
    static float Mixer(string parameter)
    {
        // Get reads the mixer by name from the settings object returned by GetGameUserSettings, so
        // the test checks the very mixer the game writes to.
        AudioMixer mixer = (AudioMixer)EHGameInstance.Instance.GetGameUserSettings().Get("SoundMixer");
        Assert.True(mixer.GetFloat(parameter, out float value));
        return value;
    }

    [Fact]
    public void ChangedSettingsShowReachTheMixerAndScreenAndTranslateTheTexts()
    {
        using GameSession game = new GameSession();
        game.Type(ToSettings);

        // Per row: three Lefts take Master from 10 to 7, five take Music to 5, two take Sound
        // Effects to 8; Enter toggles Full Screen; one Left changes Resolution; one Right on the
        // language row changes Language; the last Enter applies the changes.
        string changed = game.Type("press leftArrow\npress leftArrow\npress leftArrow\npress downArrow"
            + "\npress leftArrow\npress leftArrow\npress leftArrow\npress leftArrow\npress leftArrow\npress downArrow"
            + "\npress leftArrow\npress leftArrow\npress downArrow\npress enter"
            + "\npress downArrow\npress leftArrow\npress downArrow\npress downArrow\npress rightArrow\npress enter\nwait 2");
        // The screen dump shows each volume as a 0 to 10 step, with its bar at ten percent per
        // step: 7 shows as 70%.
        Assert.Contains("Title: 主音量\ntext  Value: 7\nbar   Bar: 70%", changed);
        Assert.Contains("Title: 音乐音量\ntext  Value: 5\nbar   Bar: 50%", changed);
        Assert.Contains("Title: 音效音量\ntext  Value: 8\nbar   Bar: 80%", changed);
        Assert.Contains("Title: 全屏\nicon  Toggle: Off", changed);
        Assert.Contains("Title: 分辨率\ntext  Value: 1600x900", changed);
        Assert.Contains("Title: 语言\ntext  Value: 简体中文", changed);
        // A step of v is sent to the mixer as log10(v/10) * 40 dB: step 7 gives log10(0.7) * 40,
        // about -6.2 dB.
        Assert.Equal(Mathf.Log10(0.7f) * 40f, Mixer("MasterVolume"), 4);
        Assert.Equal(Mathf.Log10(0.5f) * 40f, Mixer("MusicVolume"), 4);
        Assert.Equal(Mathf.Log10(0.8f) * 40f, Mixer("SoundFxVolume"), 4);
        // Screen must report the chosen resolution and windowed mode, so applying the settings has
        // to reach the display and not just the labels.
        Assert.Equal(1600, Screen.currentResolution.width);
        Assert.Equal(900, Screen.currentResolution.height);
        Assert.False(Screen.fullScreen);

        // Backspace returns to the main menu. The entries there must be in the new language, so
        // changing the language retranslates texts on other pages too.
        string menu = game.Type("press backspace\nwait 2");
        Assert.Contains("Label: 本地对战", menu);
        Assert.Contains("Description: 更改声音、画面和语言。", menu);
    }

    [Fact]
    public void SettingsComeBackAfterARestartAndAnUnreadableFileGivesTheDefaults()
    {
        string dataDir;
        // The first session saves its changes and quits; its data directory is kept so the next
        // session starts from the same saved file.
        using (GameSession first = new GameSession())
        {
            dataDir = first.DataDir;
            first.Type(ToSettings + "\npress leftArrow\npress leftArrow\npress downArrow\npress downArrow\npress downArrow\npress enter"
                + "\npress downArrow\npress rightArrow\npress rightArrow\npress downArrow\npress downArrow\npress leftArrow\npress enter\nwait 2\nquit");
        }

        using (GameSession second = new GameSession(dataDir))
        {
            // The title screen is already in Japanese before any settings page is opened, so saved
            // settings are loaded at start-up.
            Assert.Contains("PressStart: スタートを押してください", second.Type("screen"));
            string settings = second.Type(ToSettings);
            Assert.Contains("Title: マスター音量\ntext  Value: 8\nbar   Bar: 80%", settings);
            Assert.Contains("Title: フルスクリーン\nicon  Toggle: Off", settings);
            Assert.Contains("Title: 解像度\ntext  Value: 1366x768", settings);
            Assert.Contains("Title: 言語\ntext  Value: 日本語", settings);
            Assert.Equal(Mathf.Log10(0.8f) * 40f, Mixer("MasterVolume"), 4);
            Assert.Equal(1366, Screen.currentResolution.width);
            Assert.False(Screen.fullScreen);
        }

        // Overwriting the saved file with text that is not a settings file must make the next
        // start fall back to the defaults shown below, not fail.
        File.WriteAllText(Path.Combine(dataDir, "GameUserSettings.dat"), "not a settings file");
        using (GameSession third = new GameSession(dataDir))
        {
            string settings = third.Type(ToSettings);
            Assert.Contains("Title: Master Volume\ntext  Value: 10\nbar   Bar: 100%", settings);
            Assert.Contains("Title: Full Screen\nicon  Toggle: On", settings);
            Assert.Contains("Title: Resolution\ntext  Value: 1920x1080", settings);
            Assert.Contains("Title: Language\ntext  Value: English", settings);
        }
    }

    [Fact]
    public void AVolumePushedPastItsEndStaysThere()
    {
        using GameSession game = new GameSession();
        game.Type(ToSettings);
        // Records every value each slider announces, so the checks below can show that no step
        // outside 0 to 10 was ever produced on the way.
        List<int> shown = new List<int>();
        foreach (EHSlider slider in Object.FindObjectsOfType<EHSlider>())
        {
            slider.OnValueChanged.AddListener(shown.Add);
        }

        // Two Rights push Master past its top of 10, and twelve Lefts push Sound Effects past its
        // bottom of 0; both must stay at their ends.
        string pushed = game.Type("press rightArrow\npress rightArrow\npress downArrow\npress downArrow"
            + "\npress leftArrow\npress leftArrow\npress leftArrow\npress leftArrow\npress leftArrow\npress leftArrow"
            + "\npress leftArrow\npress leftArrow\npress leftArrow\npress leftArrow\npress leftArrow\npress leftArrow\npress enter\nwait 2");
        Assert.Contains("Title: Master Volume\ntext  Value: 10\nbar   Bar: 100%", pushed);
        Assert.Contains("Title: Sound Effects Volume\ntext  Value: 0\nbar   Bar: 0%", pushed);
        // Step 10 gives log10(1) * 40 = 0 dB. For step 0 the log would be minus infinity, so the
        // mixer is expected to hold -80 dB instead.
        Assert.Equal(0f, Mixer("MasterVolume"));
        Assert.Equal(-80f, Mixer("SoundFxVolume"));
        Assert.Equal(10, shown.Max());
        Assert.Equal(0, shown.Min());

        // A row that the platform leaves out is disabled (EHSettingsMenu.OnShowScene): Left/Right on it change nothing,
        // and with every row disabled Up/Down keep the selection.
        List<EHSelectableUI> rows = (List<EHSelectableUI>)Object.FindObjectOfType<EHSettingsMenu>().Get("SelectableUIList");
        // Row 2 is the Sound Effects row. Once it is disabled, Right leaves it at 0.
        rows[2].SetDisabled(true);
        Assert.Contains("Title: Sound Effects Volume\ntext  Value: 0", game.Type("press rightArrow\nwait 2"));
        // With every row disabled, Up keeps the current selection and Right changes nothing, so
        // Music keeps its value of 10.
        rows.ForEach(row => row.SetDisabled(true));
        Assert.Contains("Title: Music Volume\ntext  Value: 10", game.Type("press upArrow\npress rightArrow\nwait 2"));
    }
}
