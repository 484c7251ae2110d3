/*
 * Plays a local match by frame counts typed into a GameSession and checks the screen, the sprites
 * and the music at each step. ToMatch is the shared prefix, kept internal, that every test starts
 * from. The draw test follows two full time-outs, the pause test the pause menu and its command
 * lists, and the music test the volume the pause sets.
 */
using Xunit;

/** The local match: the rounds to the result, and the pause menu. Player 1 plays on the keyboard, player 2 on a gamepad. */
public class MatchTests
{
    /** Local versus: player 1 takes the keyboard's side and picks Kiara, player 2 the gamepad's and picks Gura (the grid's
     * third), both with their first colour; the first stage, Atlantis. The match's pre-game has begun. */
    internal const string ToMatch = "plug gamepad\npress enter\nwait 90\npress enter\nwait 5\npress leftArrow\npad right\npress enter\nwait 60\n"
        + "press enter\nwait 2\npress enter\nwait 2\npad down\nwait 2\npad down\nwait 2\npad buttonSouth\nwait 2\npad buttonSouth\nwait 50\n"
        + "pad buttonSouth\nwait 70";

    [Fact]
    public void TheIntroAndRoundOverlaysShowAndGoAndTwoTimedOutRoundsWithEvenHealthGiveBothTheRoundsAndADraw()
    {
        using GameSession game = new GameSession();

        string preGame = game.Type(ToMatch);
        Assert.Contains("P1Name: Kiara", preGame);
        Assert.Contains("P2Name: Gura", preGame);
        Assert.Contains("Timer: 99", preGame);
        Assert.Contains("sprite KiaraSprite at (-2.50, 0.00) playing Kiara_Idle", preGame);
        Assert.Contains("sprite GuraSprite at (2.50, 0.00) playing Gura_Idle", preGame);
        Assert.Contains("sprite Atlantis at (0.00, 0.00)", preGame);

        // The intro shows both fighters' frames, then the round's label its number; both go before the fight begins.
        string intro = game.Type("wait 310");
        Assert.Contains("P1FrameName: Kiara", intro);
        Assert.Contains("P2FrameName: Gura", intro);
        Assert.DoesNotContain("RoundLabel", intro);
        string roundStart = game.Type("wait 90");
        Assert.Contains("RoundLabel: Round", roundStart);
        Assert.Contains("RoundCount: 1", roundStart);
        Assert.DoesNotContain("FrameName", roundStart);
        // Worked: 310, 90 and 190 frames make 590 frames after ToMatch, the point where the clock
        // reads 97; the pause test starts from the same count.
        string fight = game.Type("wait 190");
        Assert.DoesNotContain("RoundLabel", fight);
        Assert.Contains("Timer: 97", fight);

        // At 00 with health even, each side's first round marker shows RoundWon, and the second is
        // still open.
        string timeOut = game.Type("wait 5840");
        Assert.Contains("Timer: 00", timeOut);
        Assert.Contains("P1Round1: RoundWon", timeOut);
        Assert.Contains("P2Round1: RoundWon", timeOut);
        Assert.Contains("P1Round2: RoundNotWon", timeOut);

        // The round 2 label shows, then goes as the clock restarts.
        Assert.Contains("RoundCount: 2", game.Type("wait 100"));
        string nextRound = game.Type("wait 100");
        Assert.DoesNotContain("RoundCount", nextRound);
        Assert.Contains("Timer: 98", nextRound);

        // The second time-out gives both sides their second round, so the result is a draw and
        // both fighters play their win animation.
        string result = game.Type("wait 6000");
        Assert.Contains("P1Round2: RoundWon", result);
        Assert.Contains("P2Round2: RoundWon", result);
        Assert.Contains("Winner: Draw", result);
        Assert.Contains("playing Kiara_Win", result);
        Assert.Contains("playing Gura_Win", result);

        // After the result the game returns to character select, and the match HUD is gone.
        string characterSelect = game.Type("wait 400");
        Assert.Contains("Title: Character Select", characterSelect);
        Assert.DoesNotContain("Timer", characterSelect);
    }

    [Fact]
    public void PauseStopsTheClockResumesAndShowsEachPlayersCommandsThenQuitsToTheMainMenu()
    {
        using GameSession game = new GameSession();
        Assert.Contains("Timer: 97", game.Type(ToMatch + "\nwait 590"));

        // Escape pauses for player 1; the clock stays at 97 through 60 frames.
        string paused = game.Type("press escape\nwait 60");
        Assert.Contains("PauseTitle: Paused", paused);
        Assert.Contains("PausePlayer: P1", paused);
        Assert.Contains("selected Resume", paused);
        Assert.Contains("Timer: 97", paused);

        // Backspace closes the pause and the clock runs again.
        string resumed = game.Type("press backspace\nwait 60");
        Assert.DoesNotContain("PauseTitle", resumed);
        Assert.Contains("Timer: 96", resumed);

        // Start on the gamepad opens the pause for player 2; one down reaches Command, and South
        // opens the list for player 2's character, Gura.
        string commands = game.Type("pad start\nwait 2\npad down\nwait 2\npad buttonSouth\nwait 2");
        Assert.Contains("PausePlayer: P2", commands);
        Assert.Contains("CommandTitle: Gura: Command List", commands);
        Assert.Contains("Command: Trident: down, down-forward, forward + Special (hold to charge)", commands);
        Assert.Contains("Command: Grab: Light + Special", commands);
        Assert.Contains("Command: Great Sakamata Strike (2 bars): down, down-forward, forward + Light + Special", commands);

        // North steps to the next character's list: Gura, then Ina, then Kiara.
        string ina = game.Type("pad buttonNorth\nwait 2");
        Assert.Contains("CommandTitle: Ina: Command List", ina);
        Assert.Contains("Command: Super (2 bars): down, down-forward, forward, down, down-forward, forward + Light", ina);
        string kiara = game.Type("pad buttonNorth\nwait 2");
        Assert.Contains("Command: Parry: down, down-back, back + Special", kiara);
        Assert.Contains("Command: Fire Breath (2 bars): back, down-back, down, down-forward, forward + Light", kiara);

        // East closes the list and leaves Command selected.
        string back = game.Type("pad buttonEast\nwait 2");
        Assert.DoesNotContain("CommandTitle", back);
        Assert.Contains("selected Command", back);

        // Two downs from Command reach the entry that quits to the main menu.
        string menu = game.Type("pad down\nwait 2\npad down\nwait 2\npad buttonSouth\nwait 5");
        Assert.Contains("Title: Main Menu", menu);
        Assert.DoesNotContain("Timer", menu);
    }

    [Fact]
    public void EachSceneHandsItsMusicToTheGlobalPlayerAndThePauseLowersTheStagesMusic()
    {
        using GameSession game = new GameSession();
        // The title screen's music already plays on the music output right after boot.
        Assert.Contains("audio  Music: Title_Music, volume 1, out SoundMixer/Music", game.Type("screen"));

        // The volume is left off so the same prefix checks both 1 and 0.4.
        string stageMusic = "audio  Music: Atlantis_Music, volume ";
        Assert.Contains(stageMusic + "1", game.Type(ToMatch + "\nwait 590"));
        // Pausing lowers the stage's music to 0.4; resuming brings it back to 1.
        Assert.Contains(stageMusic + "0.4", game.Type("press escape\nwait 60"));
        Assert.Contains(stageMusic + "1", game.Type("press backspace\nwait 60"));

        // Up from Resume wraps to the last entry, the same one two downs from Command reach in the
        // pause test.
        string menu = game.Type("press escape\nwait 60\npress upArrow\npress enter\nwait 5");
        Assert.Contains("Title: Main Menu", menu);
        Assert.Contains("audio  Music: MainMenu_Music, volume 1", menu);
    }
}
