using System.Linq;
using Xunit;

/** Training: player 1 (Kiara) on the keyboard against the training dummy (Gura), through the menus as the jobs go. */
public class TrainingTests
{
    /** Main menu, Training; the keyboard takes player 1's side; player 1 picks Kiara, then Gura for the dummy's side; the
     * first stage. The training scene has loaded and the fight is on. */
    const string ToTraining = "press enter\nwait 90\npress downArrow\nwait 2\npress enter\nwait 5\npress leftArrow\nwait 5\npress enter\nwait 60\n"
        + "press enter\nwait 2\npress enter\nwait 2\npress downArrow\nwait 2\npress downArrow\nwait 2\npress enter\nwait 2\npress enter\nwait 50\n"
        + "press enter\nwait 70";

    /** Pause, and open the training settings (the pause menu's third entry) from the pause menu's first entry. */
    const string ToSettings = "\npress escape\nwait 5\npress downArrow\nwait 2\npress downArrow\nwait 2\npress enter\nwait 5\n";

    /** Pause again: the pause menu kept its selection, Training Settings; the settings page opens at its first row. */
    const string ToSettingsAgain = "\npress escape\nwait 5\npress enter\nwait 5\n";

    /** Cancel twice: the training settings apply and close, then the pause menu resumes. */
    const string Back = "press backspace\nwait 5\npress backspace\nwait 5";

    /** Kiara walks up to the dummy and hits it with Light. */
    const string Hit = "hold d\nwait 45\nrelease d\nwait 20\npress j\nwait 6";

    [Fact]
    public void TrainingNeverTimesOutKeepsMeterAndBurstFullAndGivesTheDummyItsHealthBackAfterEachCombo()
    {
        using GameSession game = new GameSession();
        string start = game.Type(ToTraining);
        Assert.Contains("P2Name: Gura", start);
        Assert.Contains("Timer: ∞", start);
        Assert.Contains("P1MeterFill: 100%\ntext  P1MeterLevel: 4", start);
        Assert.Contains("P1Burst: 100%", start);

        string hit = game.Type(Hit);
        Assert.Contains("P2Health: 95%", hit);

        // The combo ended with the dummy's hitstun: its health came back, so the next Light leaves it at 95% again.
        string again = game.Type("wait 60\npress j\nwait 6");
        Assert.Equal("Gura_HitStun", FightTests.Fighter(again, "Gura").State);
        Assert.Contains("P2Health: 95%", again);

        string later = game.Type("wait 6000");
        Assert.Contains("Timer: ∞", later);
        Assert.Contains("P2MeterFill: 100%", later);
        Assert.Equal("Kiara_Idle", FightTests.Fighter(later, "Kiara").State);
    }

    [Fact]
    public void TheDummyJumpsOrCrouchesAndAttacksOnWakeUpAsTheTrainingSettingsSay()
    {
        using GameSession game = new GameSession();
        game.Type(ToTraining);

        Assert.Contains("Title: Dummy Stance\ntext  Value: Jumping", game.Type(ToSettings + "press rightArrow\nwait 2\npress rightArrow\nwait 2"));
        var jumping = FightTests.Fighter(game.Type(Back + "\nwait 10"), "Gura");
        Assert.True(jumping.Y > 1f, "jumping: " + jumping);

        string settings = game.Type("wait 60" + ToSettingsAgain + "press leftArrow\nwait 2\npress downArrow\nwait 2\npress downArrow\nwait 2\npress rightArrow\nwait 2");
        Assert.Contains("Title: Dummy Stance\ntext  Value: Crouching", settings);
        Assert.Contains("Title: Wake-up Action\ntext  Value: Attack", settings);
        Assert.Equal("Gura_Crouch", FightTests.Fighter(game.Type(Back + "\nwait 10"), "Gura").State);

        // Hit out of its crouch, the dummy answers with Light as soon as its hitstun ends.
        Assert.Equal("Gura_HitStun", FightTests.Fighter(game.Type(Hit), "Gura").State);
        string wakeUp = game.Type("wait 24");
        Assert.Equal("Gura_Light", FightTests.Fighter(wakeUp, "Gura").State);
        Assert.Equal("Kiara_HitStun", FightTests.Fighter(wakeUp, "Kiara").State);
    }

    [Fact]
    public void WithTheWakeUpActionSuperTheDummyAnswersAHitWithItsCharactersSuper()
    {
        // The dummy's mark stays on Kiara, or goes one down to Ina or two to Gura; with the meter full, the dummy comes out
        // of the Light's hitstun into its character's super.
        foreach ((string downs, string super) in new[] { ("", "Kiara_FireBreath"), ("press downArrow\nwait 2\n", "Ina_Super"), ("press downArrow\nwait 2\npress downArrow\nwait 2\n", "Gura_SakamataStrike") })
        {
            using GameSession game = new GameSession();
            game.Type(ToTraining.Replace("press downArrow\nwait 2\npress downArrow\nwait 2\n", downs));
            string settings = game.Type(ToSettings + "press downArrow\nwait 2\npress downArrow\nwait 2" + string.Concat(Enumerable.Repeat("\npress rightArrow\nwait 2", 5)));
            Assert.Contains("Title: Wake-up Action\ntext  Value: Super", settings);
            game.Type(Back + "\n" + Hit);
            Assert.Contains("playing " + super, game.Type("wait 40"));
        }
    }

    [Fact]
    public void TheDummyBlocksEveryHitTheFirstHitOrTheHitsAfterTheFirstAsTheTrainingSettingsSay()
    {
        using GameSession game = new GameSession();
        game.Type(ToTraining);

        Assert.Contains("Title: Dummy Block\ntext  Value: Block All", game.Type(ToSettings + "press downArrow\nwait 2\npress rightArrow\nwait 2"));
        string all = game.Type(Back + "\n" + Hit);
        Assert.Equal("Gura_Block", FightTests.Fighter(all, "Gura").State);
        Assert.Contains("P2Health: 100%", all);

        // R puts both back; the next row, Block First Hit: the first hit is blocked too.
        Assert.Contains("Title: Dummy Block\ntext  Value: Block First Hit", game.Type("press r\nwait 5" + ToSettingsAgain + "press downArrow\nwait 2\npress rightArrow\nwait 2"));
        Assert.Equal("Gura_Block", FightTests.Fighter(game.Type(Back + "\n" + Hit), "Gura").State);

        // Block After First Hit: the first Light hits, the next one, just after the hitstun, is blocked.
        Assert.Contains("Title: Dummy Block\ntext  Value: Block After First Hit", game.Type("press r\nwait 5" + ToSettingsAgain + "press downArrow\nwait 2\npress rightArrow\nwait 2"));
        string first = game.Type(Back + "\n" + Hit);
        Assert.Equal("Gura_HitStun", FightTests.Fighter(first, "Gura").State);
        Assert.Contains("P2Health: 95%", first);
        Assert.Equal("Gura_Block", FightTests.Fighter(game.Type("wait 20\npress j\nwait 6"), "Gura").State);
    }

    [Fact]
    public void AtHalfAndQuarterSpeedTheGameTakesTwiceAndFourTimesTheFramesForTheSameWalk()
    {
        using GameSession game = new GameSession();
        game.Type(ToTraining);

        float start = FightTests.Fighter(game.Type("wait 2"), "Kiara").X;
        float full = FightTests.Fighter(game.Type("hold a\nwait 20\nrelease a\nwait 20"), "Kiara").X;
        Assert.True(full < start - 0.5f, "walked back: " + full);

        string settings = game.Type(ToSettings + "press downArrow\nwait 2\npress downArrow\nwait 2\npress downArrow\nwait 2\npress rightArrow\nwait 2");
        Assert.Contains("Title: Game Speed\ntext  Value: 1/2X", settings);
        float half = FightTests.Fighter(game.Type(Back + "\nhold a\nwait 40\nrelease a\nwait 40"), "Kiara").X;
        Assert.InRange(full - half, start - full - 0.1f, start - full + 0.1f);

        settings = game.Type(ToSettingsAgain + "press downArrow\nwait 2\npress downArrow\nwait 2\npress downArrow\nwait 2\npress rightArrow\nwait 2");
        Assert.Contains("Title: Game Speed\ntext  Value: 1/4X", settings);
        float quarter = FightTests.Fighter(game.Type(Back + "\nhold a\nwait 80\nrelease a\nwait 80"), "Kiara").X;
        Assert.InRange(half - quarter, start - full - 0.1f, start - full + 0.1f);
    }

    [Fact]
    public void RecordTheDummyPlayItBackAndResetThePositionsToEachRegion()
    {
        using GameSession game = new GameSession();
        game.Type(ToTraining);

        // T records: player 1's keys move the dummy, Kiara stands.
        string recording = game.Type("press t\nwait 5\nhold a\nwait 30\nrelease a");
        Assert.Contains("RecordingState: Recording", recording);
        Assert.Matches("RecordingFrames: 0[0-9][0-9]/600", recording);
        Assert.Equal("Gura_WalkForward", FightTests.Fighter(recording, "Gura").State);
        Assert.Equal((-2.5f, "Kiara_Idle"), (FightTests.Fighter(recording, "Kiara").X, FightTests.Fighter(recording, "Kiara").State));
        float walkedTo = FightTests.Fighter(game.Type("wait 10\npress t\nwait 5"), "Gura").X;
        Assert.True(walkedTo < 1f, "walked to " + walkedTo);

        // R puts both back where they started; Y plays the recording back on the dummy.
        string reset = game.Type("press r\nwait 5");
        Assert.DoesNotContain("RecordingState", reset);
        Assert.Equal(2.5f, FightTests.Fighter(reset, "Gura").X);
        string playback = game.Type("press y\nwait 20");
        Assert.Contains("RecordingState: Playback", playback);
        Assert.Equal("Gura_WalkForward", FightTests.Fighter(playback, "Gura").State);
        string played = game.Type("wait 40");
        Assert.DoesNotContain("RecordingState", played);
        Assert.Equal(walkedTo, FightTests.Fighter(played, "Gura").X);

        // Holding left, down or up while pressing R: the left region, the center, the sides swapped.
        string left = game.Type("hold a\nwait 5\npress r\nrelease a\nwait 5");
        Assert.InRange(FightTests.Fighter(left, "Kiara").X, -7.8f, -7.4f);
        Assert.Equal(-2.5f, FightTests.Fighter(left, "Gura").X);
        string center = game.Type("hold s\nwait 5\npress r\nrelease s\nwait 5");
        Assert.Equal((-2.5f, 2.5f), (FightTests.Fighter(center, "Kiara").X, FightTests.Fighter(center, "Gura").X));
        string flipped = game.Type("hold w\nwait 5\npress r\nrelease w\nwait 5");
        Assert.Equal((2.5f, -2.5f), (FightTests.Fighter(flipped, "Kiara").X, FightTests.Fighter(flipped, "Gura").X));

        // T pressed in the pause menu starts a recording that player 1's keys don't feed; T again after more than 600
        // frames keeps 600 of them; Y plays those back and ends.
        game.Type("press escape\nwait 5\npress t\nwait 5\npress backspace\nwait 5\nwait 610\npress t\nwait 5");
        Assert.Matches("RecordingFrames: 0[0-9][0-9]/600", game.Type("press y\nwait 5"));
        Assert.DoesNotContain("RecordingState", game.Type("wait 600"));
    }

    [Fact]
    public void TheOverlaysShowAsTheTrainingSettingsSwitchThemAndTheInputHistoryListsTheInputs()
    {
        using GameSession game = new GameSession();
        string start = game.Type(ToTraining);
        Assert.DoesNotContain("TrainingHitbox", start);
        Assert.DoesNotContain("TrainingCollider", start);

        string held = game.Type("hold j\nwait 5");
        Assert.Contains("LightIcon: LightHeld", held);
        Assert.Contains("MediumIcon: MediumReleased", held);
        Assert.Contains("Direction: Neutral\nicon  L: Light", held);
        string walked = game.Type("release j\nwait 30\nhold d\nwait 5");
        Assert.Contains("Direction: Arrow", walked);
        game.Type("release d\nwait 30");

        string settings = game.Type(ToSettings + "press downArrow\nwait 2\npress downArrow\nwait 2\npress downArrow\nwait 2\npress downArrow\nwait 2\npress enter\nwait 2\n"
            + "press downArrow\nwait 2\npress enter\nwait 2\npress downArrow\nwait 2\npress enter\nwait 2\npress downArrow\nwait 2\npress enter\nwait 2");
        Assert.Contains("Title: Show Hitboxes\nicon  Toggle: On\ntext  Title: Show Hitstun Meter\nicon  Toggle: On\ntext  Title: Show Input\nicon  Toggle: Off\ntext  Title: Show Input History\nicon  Toggle: Off", settings);

        string shown = game.Type(Back + "\n" + Hit);
        Assert.Contains("sprite TrainingHitbox(Clone)", shown);
        Assert.Contains("sprite TrainingCollider(Clone)", shown);
        Assert.Contains("sprite HitstunBar", shown);
        Assert.DoesNotContain("LightIcon", shown);
        Assert.DoesNotContain("Direction:", shown);
    }

    [Fact]
    public void TheTrainingSettingsAreSavedOnQuitAndComeBackOnTheNextStart()
    {
        string dataDir;
        using (GameSession game = new GameSession())
        {
            dataDir = game.DataDir;
            game.Type(ToTraining);
            game.Type(ToSettings + "press rightArrow\nwait 2\npress downArrow\nwait 2\npress downArrow\nwait 2\npress downArrow\nwait 2\npress rightArrow\nwait 2\n"
                + "press downArrow\nwait 2\npress enter\nwait 2\n" + Back);
        }

        using (GameSession game = new GameSession(dataDir))
        {
            string start = game.Type(ToTraining + "\nwait 10");
            Assert.Equal("Gura_Crouch", FightTests.Fighter(start, "Gura").State);
            Assert.Contains("sprite TrainingHitbox(Clone)", start);
            string settings = game.Type(ToSettings);
            Assert.Contains("Title: Dummy Stance\ntext  Value: Crouching", settings);
            Assert.Contains("Title: Game Speed\ntext  Value: 1/2X", settings);
            Assert.Contains("Title: Show Hitboxes\nicon  Toggle: On", settings);
        }
    }
}
