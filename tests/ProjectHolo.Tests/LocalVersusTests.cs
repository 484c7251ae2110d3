/*
 * Drives GameSession runs through typed commands and checks the screen text they return, from
 * controller select through character select to the loaded stage. ToControllerSelect and
 * ToCharacterSelect are prefixes built one on the other, and RebindLight builds the keys for one
 * pass over the controls screen. The rebind test boots two sessions on one data folder, so the
 * second reads back what the first left there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/** Local versus, player 1 on the keyboard and player 2 on a gamepad: controller, character and stage select. */
public class LocalVersusTests
{
    /// <summary>
    /// The gamepad is plugged before anything else; Enter leaves the title, and after 90 frames the
    /// second Enter takes the main menu's first entry, Local Versus.
    /// </summary>
    const string ToControllerSelect = "plug gamepad\npress enter\nwait 90\npress enter\nwait 5";
    const string ToCharacterSelect = ToControllerSelect + "\npress leftArrow\npad right\npress enter\nwait 60";

    /** Player 1's Rebind sets each row of the open controls screen in turn: Light gets the key, Escape keeps the others. */
    static string RebindLight(string key)
    {
        // Worked count: four kept rows, the key on the fifth row, Light, then six more kept rows,
        // eleven rows in all; a three-frame wait follows every key.
        string keep = "press escape\nwait 3\n";
        return "press r\nwait 3\n" + keep + keep + keep + keep + "press " + key + "\nwait 3\n" + keep + keep + keep + keep + keep + keep;
    }

    [Fact]
    public void EachDeviceTakesItsSideAndSubmitGoesOnWithThem()
    {
        using GameSession game = new GameSession();
        string free = game.Type(ToControllerSelect);
        Assert.Contains("Label: Player 1\ntext  CPU: CPU\ntext  Label: Player 2\ntext  CPU: CPU", free);

        // Once both devices have moved, neither slot shows CPU and each number has its device's
        // arrow icon.
        string taken = game.Type("press leftArrow\npad right\nwait 20");
        Assert.DoesNotContain("CPU: CPU", taken);
        Assert.Contains("Number: 1\nicon  LeftArrow: ArrowLeft\ntext  Number: 2\nicon  RightArrow: ArrowRight", taken);

        Assert.Contains("Title: Character Select", game.Type("press enter\nwait 60"));
        // Each press moves only that player's cursor one cell: one down takes player 1 to Ina, two
        // take player 2 to Gura.
        string moved = game.Type("press downArrow\nwait 2\npad down\nwait 2\npad down\nwait 2");
        Assert.Contains("Portrait: Ina_Icon\ntext  P1: P1", moved);
        Assert.Contains("Portrait: Gura_Icon\ntext  P2: P2", moved);
    }

    [Fact]
    public void PlayersRebindThenPickCharactersAndColours()
    {
        // The folder is kept outside the first session so the second one can boot on it.
        string dataDir;
        using (GameSession game = new GameSession())
        {
            dataDir = game.DataDir;
            game.Type(ToCharacterSelect);
            // R opens the controls screen; the R inside RebindLight starts the row-by-row rebind.
            game.Type("press r\nwait 3");
            string rebound = game.Type(RebindLight("g"));
            Assert.Contains("Label: Light\nicon  Glyph: KeyCap\ntext  Key: G", rebound);
            Assert.Contains("Label: Medium\nicon  Glyph: KeyCap\ntext  Key: K", rebound);

            // Delete resets the bindings to their defaults, bringing Light back to J.
            string reset = game.Type("press delete\nwait 3");
            Assert.Contains("Label: Light\nicon  Glyph: KeyCap\ntext  Key: J", reset);

            // Up is a part of Move (its binding index is its own, not the keyboard's): Reset defaults brings W back.
            Func<string, bool> upIs = key => EHGameInstance.Instance.GetGameUserSettings().GetPlayerGamepadInputBindings(0)
                .Exists(data => data.ActionName == "Move" && data.KeybindPath == "<Keyboard>/" + key);
            // The first row takes H and the ten Escapes keep the other rows; upIs then reads the
            // binding straight from player 0's settings.
            game.Type("press r\nwait 3\npress h\nwait 3\n" + string.Concat(System.Linq.Enumerable.Repeat("press escape\nwait 3\n", 10)));
            Assert.True(upIs("h"));
            game.Type("press delete\nwait 3");
            Assert.False(upIs("h"));
            Assert.True(upIs("w"));
            // Light is set to G once more and Backspace closes the screen, so the second session
            // has a binding other than the default to find.
            game.Type(RebindLight("g") + "press backspace\nwait 3");
        }

        using (GameSession game = new GameSession(dataDir))
        {
            game.Type(ToCharacterSelect);
            Assert.Contains("Label: Light\nicon  Glyph: KeyCap\ntext  Key: G", game.Type("press r\nwait 3"));
            Assert.DoesNotContain("ControlsTitle", game.Type("press backspace\nwait 3"));

            // Player 1 moves to Ina, picks her and steps to colour 02; the gamepad's South picks
            // for player 2 from its starting cell, which previews Kiara.
            string colour = game.Type("press downArrow\nwait 2\npress enter\nwait 2\npress rightArrow\nwait 2\npad buttonSouth\nwait 2");
            Assert.Contains("CharacterName: Ina\nicon  PortraitImage: Ina_Select\ntext  ColourLabel: Colour\ntext  ColourNumber: 02", colour);
            Assert.Contains("sprite P1Character at (-4.00, 0.00) playing ina_Idle", colour);
            Assert.Contains("sprite P2Character at (4.00, 0.00) playing kiara_Idle", colour);

            // East takes back player 2's pick: the cursor shows again and the preview sprite goes.
            string backedOut = game.Type("pad buttonEast\nwait 2");
            Assert.Contains("Portrait: Kiara_Icon\ntext  P2: P2", backedOut);
            Assert.DoesNotContain("P2Character", backedOut);

            // Player 2 moves two cells down to Gura and picks character and colour; Enter confirms
            // player 1's colour, so both show Ready and stage select follows.
            string ready = game.Type("pad down\nwait 2\npad down\nwait 2\npad buttonSouth\nwait 2\npad buttonSouth\nwait 2\npress enter\nwait 2");
            Assert.Contains("CharacterName: Ina\nicon  PortraitImage: Ina_Select\ntext  Ready: Ready!", ready);
            Assert.Contains("CharacterName: Gura\nicon  PortraitImage: Gura_Select\ntext  Ready: Ready!", ready);
            Assert.Contains("Title: Stage Select", game.Type("wait 40"));
        }
    }

    [Fact]
    public void StageSelectLoadsTheLocalGameSceneWithThePickedStage()
    {
        using GameSession game = new GameSession();
        // Only Error-level messages are collected; any one of them fails the test at the end.
        List<string> errors = new List<string>();
        Action<LogType, string> log = (type, message) =>
        {
            if (type == LogType.Error)
            {
                errors.Add(message);
            }
        };
        // The handler is taken off in finally so a failing assert leaves no listener behind for
        // later tests.
        Debug.LogWritten += log;
        try
        {
            // Both Enters pick player 1's character and colour, both South presses player 2's;
            // stage select opens with the first entry, Atlantis, selected.
            string stages = game.Type(ToCharacterSelect + "\npress enter\npress enter\npad buttonSouth\npad buttonSouth\nwait 50");
            Assert.Contains("StageName: Atlantis\nselected Atlantis\nicon  Atlantis: Atlantis_Preview\nicon  Shrine: Shrine_Preview\n"
                + "icon  Holotalk: Holotalk_Preview\nicon  Training: Training_Preview\nicon  Random: Random_Preview", stages);
            Assert.Contains("StageName: Shrine\nicon  Atlantis: Atlantis_Preview\nselected Shrine", game.Type("pad down\nwait 2"));

            string loaded = game.Type("pad buttonSouth\nwait 70");
            Assert.Equal("shrine", EHGameInstance.Instance.GameConfig.WorldId);
            Assert.Contains("sprite Shrine at (0.00, 0.00)", loaded);
            Assert.Empty(errors);
        }
        finally
        {
            Debug.LogWritten -= log;
        }
    }

    [Fact]
    public void StageSelectRandomLoadsOneOfTheNamedStages()
    {
        using GameSession game = new GameSession();
        // Up from Atlantis wraps to Random, the last entry.
        string random = game.Type(ToCharacterSelect + "\npress enter\npress enter\npad buttonSouth\npad buttonSouth\nwait 50\npad up\nwait 2");
        Assert.Contains("StageName: Random\n", random);
        Assert.Contains("selected Random", random);

        string loaded = game.Type("pad buttonSouth\nwait 70");
        Assert.Matches(@"sprite (Atlantis|Shrine|Holotalk|Training) at \(0\.00, 0\.00\)", loaded);
    }
}
