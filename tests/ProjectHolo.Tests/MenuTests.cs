/*
 * Boots the game through GameSession and checks the title screen, the main menu's selection and
 * wrapping, the credits overlay, the save file and Exit. The save-file test makes its data folder
 * first so it can plant a cut-short file before boot, and it listens on Debug.LogWritten across
 * two boots, removing the handler in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/** The start: the title screen, the main menu, the credits and the exit. */
public class MenuTests
{
    /// <summary>
    /// Enter leaves the title; 90 frames let the main menu open.
    /// </summary>
    const string ToMainMenu = "press enter\nwait 90";

    [Fact]
    public void BootShowsTitleThenSubmitOpensMainMenu()
    {
        using GameSession game = new GameSession();
        string title = game.Type("screen");
        Assert.Contains("Title: PROJECT HOLO", title);
        Assert.Contains("PressStart: Press Start", title);
        // The save file is written at boot, into the session's own data folder.
        Assert.True(File.Exists(Path.Combine(game.DataDir, "ProjectHoloSave.dat")));

        string menu = game.Type(ToMainMenu);
        Assert.Contains("Label: Local Versus", menu);
        Assert.Contains("Label: Exit", menu);
        Assert.Contains("selected Local", menu);
        Assert.Contains("Description: Fight a friend or the computer on this machine.", menu);
    }

    [Fact]
    public void SelectionAndDescriptionFollowKeysAndGamepadAndWrapAtTheEnds()
    {
        using GameSession game = new GameSession();
        game.Type("plug gamepad\n" + ToMainMenu);

        string down = game.Type("press downArrow\nwait 2");
        Assert.Contains("selected Training", down);
        Assert.Contains("Description: Practise your moves against a training dummy.", down);

        // Worked: from Training, up goes to Local, then wraps to Exit; S then goes down from Exit
        // and wraps to Local.
        string padUp = game.Type("pad up\nwait 2\npad up\nwait 2");
        Assert.Contains("selected Exit", padUp);
        Assert.Contains("Description: Close the game.", padUp);

        string pastLast = game.Type("press s\nwait 2");
        Assert.Contains("selected Local", pastLast);
    }

    [Fact]
    public void GamepadPluggedAtTheMainMenuGoesOnToCharacterSelect()
    {
        using GameSession game = new GameSession();
        Assert.Contains("Version: Ver. " + Application.version, game.Type(ToMainMenu));

        Assert.Contains("selected Training", game.Type("plug gamepad\npad down\nwait 2"));
        // Up back to Local, South opens controller select, pad left puts the gamepad on player 1's
        // side, and South goes on.
        game.Type("pad up\nwait 2\npad buttonSouth\nwait 5\npad left\nwait 20");
        Assert.Contains("Title: Character Select", game.Type("pad buttonSouth\nwait 60"));
    }

    [Fact]
    public void CutShortSaveFileIsRewrittenAndReadBackSilently()
    {
        string dataDir = Directory.CreateDirectory(GameSession.TempDir("data")).FullName;
        string save = Path.Combine(dataDir, "ProjectHoloSave.dat");
        // A save file cut off mid-object, so it cannot be read.
        File.WriteAllText(save, "{\"CharacterSelection\":");
        List<string> logs = new List<string>();
        Action<LogType, string> log = (type, message) => logs.Add(message);
        Debug.LogWritten += log;
        try
        {
            using (GameSession game = new GameSession(dataDir))
            {
                // The first log line is the read error, and the file has been rewritten with full
                // contents.
                Assert.StartsWith("Error deserializing save file", logs[0]);
                Assert.Contains("\"CharacterId\":\"labrys\"", File.ReadAllText(save));
            }
            logs.Clear();
            // On the second boot the rewritten file reads back with nothing logged.
            using (GameSession game = new GameSession(dataDir))
            {
                Assert.Empty(logs);
            }
        }
        finally
        {
            Debug.LogWritten -= log;
        }
    }

    [Fact]
    public void CreditsOpenOverTheMenuAndBackCloses()
    {
        using GameSession game = new GameSession();
        game.Type(ToMainMenu);
        List<EHUIController.EUIButtonInput> released = new List<EHUIController.EUIButtonInput>();
        EHGameInstance.Instance.GameHUD.UIPlayerController.OnButtonReleasedEvent += (button, index) => released.Add(button);
        // R on the main menu releases exactly one button, Rebind.
        game.Type("press r\nwait 2");
        Assert.Equal(new[] { EHUIController.EUIButtonInput.Rebind }, released);

        Assert.Contains("CreditsTitle: Credits", game.Type("press c\nwait 2"));
        string back = game.Type("press backspace\nwait 2");
        Assert.DoesNotContain("CreditsTitle", back);
        Assert.Contains("selected Local", back);
    }

    [Fact]
    public void ExitQuitsAndSavesTheSettings()
    {
        using GameSession game = new GameSession();
        game.Type(ToMainMenu);
        string settings = Path.Combine(game.DataDir, "GameUserSettings.dat");
        // The settings file is deleted first, so finding it afterwards shows Exit wrote it.
        File.Delete(settings);

        // Up from Local wraps to Exit.
        game.Type("press upArrow\nwait 2\npress enter\nwait 2");

        Assert.True(game.HasQuit);
        Assert.True(File.Exists(settings));
    }
}
