/*
 * Runs each online player as a separate dotnet process of the player program, with its data and
 * services folders passed in environment variables. OnlinePlayer writes commands to the process's
 * standard input and gathers its standard output on a background reader; Type appends a screen
 * command and waits until that screen has arrived in full. Both runs two players' commands at
 * once, since a game stalls while its peer runs no frames. Lobbies lists the lobby files in the
 * shared services folder, so tests can check when a lobby is made or deleted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

/** Online play, tried as a player would: each player is the built player program in its own process, with its own data
 *  folder, and the players share one services folder (sign-in, lobbies, relay). */
public class OnlineTests
{
    /// <summary>
    /// Enter leaves the title, and two downs from Local reach the main menu's online entry.
    /// </summary>
    const string ToOnline = "press enter\nwait 90\npress downArrow\npress downArrow\npress enter";

    /** One player's game: the commands go to its standard input, each Type ends with "screen" and returns that screen. */
    sealed class OnlinePlayer : IDisposable
    {
        readonly Process Game;
        readonly StringBuilder Output = new StringBuilder();
        /// <summary>
        /// Count of screens already handed back; each Type returns the next one in the log.
        /// </summary>
        int ScreensRead;

        public OnlinePlayer(string servicesDir, string dataDir)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            // The player program is loaded from the test run's own output folder.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ProjectHolo.Player.dll"));
            start.Environment["HOLO_DATA_DIR"] = dataDir;
            start.Environment["HOLO_SERVICES_DIR"] = servicesDir;
            Game = Process.Start(start);
            // Lines arrive on a reader thread, so the buffer is locked here and in Log.
            Game.OutputDataReceived += (sender, line) =>
            {
                lock (Output)
                {
                    Output.Append(line.Data).Append('\n');
                }
            };
            Game.BeginOutputReadLine();
        }

        public string Log
        {
            get
            {
                lock (Output)
                {
                    return Output.ToString();
                }
            }
        }

        public string Type(string commands)
        {
            // The trailing screen command makes the game print its screen once the other commands
            // have run.
            Game.StandardInput.WriteLine(commands + "\nscreen");
            Game.StandardInput.Flush();
            Stopwatch waited = Stopwatch.StartNew();
            while (waited.Elapsed < TimeSpan.FromSeconds(60))
            {
                string log = Log;
                // Worked: after the first screen the split gives two parts, the text before it and
                // the screen; with ScreensRead at 0 and part 1 holding the closing rule line, part
                // 1 is returned and ScreensRead becomes 1. Without the rule check a screen still
                // being written could be returned half-done.
                string[] screens = log.Split("--- screen ---\n");
                if (screens.Length - 1 > ScreensRead && screens[ScreensRead + 1].Contains("--------------"))
                {
                    ScreensRead++;
                    return screens[ScreensRead];
                }
                // Polls every 20 ms for at most 60 seconds.
                Thread.Sleep(20);
            }
            // The whole log so far goes in the exception to show where the game stopped.
            throw new TimeoutException("No screen came; the output so far:\n" + Log);
        }

        public void Dispose()
        {
            // Quit is typed and input closed so the game can end by itself; after 10 seconds it is
            // killed.
            if (!Game.HasExited)
            {
                Game.StandardInput.WriteLine("quit");
                Game.StandardInput.Close();
                if (!Game.WaitForExit(10000))
                {
                    Game.Kill();
                }
            }
            Game.Dispose();
        }
    }

    static string[] Lobbies(string servicesDir)
    {
        string folder = Path.Combine(servicesDir, "lobbies");
        // No lobbies folder yet counts as no lobbies.
        return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json") : new string[0];
    }

    [Fact]
    public void OpeningOnlinePlaySignsInWhileTheNoticeShows()
    {
        using OnlinePlayer player = new OnlinePlayer(GameSession.TempDir("services"), GameSession.TempDir("p1"));
        // The sign-in notice shows over the online menu, which already has Quick Match selected.
        string signingIn = player.Type(ToOnline);
        Assert.Contains("Message: Signing in...", signingIn);
        Assert.Contains("Title: Online\nselected Quick", signingIn);

        string signedIn = player.Type("wait 5");
        Assert.DoesNotContain("Signing in", signedIn);
        Assert.Contains("Label: Quick Match\ntext  Label: Character\ntext  Label: Back", signedIn);
    }

    [Fact]
    public void TheOnlineCharacterColourAndControlsAreKeptInTheSettings()
    {
        string services = GameSession.TempDir("services");
        string data = GameSession.TempDir("p1");
        using (OnlinePlayer player = new OnlinePlayer(services, data))
        {
            // Down and Enter open the character picker on the online menu's second entry.
            player.Type(ToOnline + "\nwait 5\npress downArrow\npress enter\nwait 2");
            string picked = player.Type("press rightArrow\npress downArrow\npress rightArrow");
            Assert.Contains("Title: Character\ntext  Value: Ina\ntext  Title: Colour\ntext  Value: 01", picked);
            Assert.Contains("P1Character at (-4.00, 0.00) playing ina_Idle", picked);
            player.Type("press backspace\nwait 2");

            // The first R opens the controls, the second starts the rebind; as in local versus,
            // Light is the fifth row, so four Escapes, G, then six Escapes.
            string rebound = player.Type("press r\nwait 1\npress r\nwait 1"
                + "\npress escape\nwait 1\npress escape\nwait 1\npress escape\nwait 1\npress escape\nwait 1\npress g\nwait 1"
                + "\npress escape\nwait 1\npress escape\nwait 1\npress escape\nwait 1\npress escape\nwait 1\npress escape\nwait 1\npress escape\nwait 1");
            Assert.Contains("Label: Light\nicon  Glyph: KeyCap\ntext  Key: G\ntext  Label: Medium\nicon  Glyph: KeyCap\ntext  Key: K", rebound);
            player.Type("press backspace\nwait 2");
        }

        // A new process on the same data folder reads back what the first one kept.
        using (OnlinePlayer again = new OnlinePlayer(services, data))
        {
            string kept = again.Type(ToOnline + "\nwait 5\npress downArrow\npress enter\nwait 2");
            Assert.Contains("Title: Character\ntext  Value: Ina\ntext  Title: Colour\ntext  Value: 01", kept);
            string keys = again.Type("press backspace\nwait 2\npress r\nwait 2");
            Assert.Contains("Label: Light\nicon  Glyph: KeyCap\ntext  Key: G", keys);
        }
    }

    [Fact]
    public void QuickMatchWithNoLobbyOpenHostsOneAndBackingOutDeletesIt()
    {
        string services = GameSession.TempDir("services");
        using OnlinePlayer host = new OnlinePlayer(services, GameSession.TempDir("p1"));
        host.Type(ToOnline + "\nwait 5");

        // With no lobby to join, Quick Match searches, then waits as host, and one lobby file
        // appears.
        string searching = host.Type("press enter\nwait 1");
        Assert.Contains("Message: Searching for a match...", searching);
        string waiting = host.Type("wait 10");
        Assert.Contains("Message: Waiting for an opponent...", waiting);
        string[] first = Lobbies(services);
        Assert.Single(first);

        // Backing out deletes the lobby file.
        string left = host.Type("press backspace\nwait 10");
        Assert.DoesNotContain("Waiting for an opponent", left);
        Assert.Empty(Lobbies(services));

        string again = host.Type("press enter\nwait 10");
        Assert.Contains("Message: Waiting for an opponent...", again);
        string[] second = Lobbies(services);
        Assert.Single(second);
        // A second Quick Match makes a new lobby file, not the old one again.
        Assert.NotEqual(first[0], second[0]);
    }

    /** Runs both players' commands at the same time (a player stalls while the other one does not run its frames). */
    static async Task<(string Host, string Client)> Both(OnlinePlayer host, string hostCommands, OnlinePlayer client, string clientCommands)
    {
        // The host's commands run on a pool thread while the client's run here; both screens are
        // in hand before returning.
        Task<string> hostScreen = Task.Run(() => host.Type(hostCommands));
        string clientScreen = client.Type(clientCommands);
        return (await hostScreen, clientScreen);
    }

    static string Sprites(string screen, string character)
    {
        // Returns the character's sprite line, or an empty string when the screen has none.
        return Regex.Match(screen, "sprite " + character + @"Sprite at \([^)]*\) playing \w+").Value;
    }

    /** One round's knock-out from the walk: forward held over nine Heavies and the knock-out, then the next round starts. */
    static string KnockOut(string forward)
    {
        // Worked: 45 frames of walking, nine Heavies of 80 frames each and 200 after release come
        // to 965 frames of waits.
        return "hold " + forward + "\nwait 45\n" + string.Concat(Enumerable.Repeat("press l\nwait 80\n", 9)) + "release " + forward + "\nwait 200";
    }

    const string KnockOutWait = "wait 983";

    static void SameButTheTimer((string Host, string Client) screens)
    {
        // The timer text is stripped from both screens, so they must match in everything else.
        Assert.Equal(Regex.Replace(screens.Host, @"Timer: \d+", ""), Regex.Replace(screens.Client, @"Timer: \d+", ""));
    }

    [Fact]
    public async Task InTheMatchEachPlayersKeysMoveTheirOwnCharacterAndThreeRoundsGoTheSameInBothGamesThenTheWinIsCounted()
    {
        string services = GameSession.TempDir("services");
        using OnlinePlayer host = new OnlinePlayer(services, GameSession.TempDir("p1"));
        using OnlinePlayer client = new OnlinePlayer(services, GameSession.TempDir("p2"));
        // The host opens Quick Match first and, finding no lobby, hosts one.
        host.Type(ToOnline + "\nwait 5\npress enter\nwait 10");
        // The client changes its character to Ina, closes the picker and goes back up to Quick
        // Match before joining.
        client.Type(ToOnline + "\nwait 5\npress downArrow\npress enter\npress rightArrow\npress backspace\npress upArrow");
        (string Host, string Client) started = await Both(host, "wait 900", client, "press enter\nwait 900");
        // Both show both players' online characters (player 1 is the host's) on the lobby's stage.
        Assert.Contains("P1Name: Gura", started.Client);
        Assert.Contains("P2Name: Ina", started.Host);
        Assert.Contains("sprite GuraSprite at (-2.50, 0.00) playing Gura_Idle", started.Host);
        Assert.Contains("sprite InaSprite at (2.50, 0.00) playing Ina_Idle", started.Client);
        // The stage is the sprite at the origin; it must exist and be the same in both games.
        string stage = Regex.Match(started.Client, @"sprite (\w+) at \(0\.00, 0\.00\)\n").Value;
        Assert.NotEqual("", stage);
        Assert.Contains(stage, started.Host);

        // Player 1 walks forward on the host's keyboard, player 2 on the client's; then both stand.
        (string Host, string Client) walked = await Both(host, "hold d\nwait 40\nrelease d\nwait 100", client, "wait 10\nhold a\nwait 30\nrelease a\nwait 100");
        // Both are read from the host and compared with the client's: Gura has moved in from -2.50
        // to between -1.99 and 0.99, Ina from 2.50 to between 0.00 and 1.99.
        string gura = Sprites(walked.Host, "Gura");
        string ina = Sprites(walked.Host, "Ina");
        Assert.Matches(@"GuraSprite at \((-[01]|0)\.\d\d, 0\.00\) playing Gura_Idle", gura);
        Assert.Matches(@"InaSprite at \([01]\.\d\d, 0\.00\) playing Ina_Idle", ina);
        Assert.Equal(gura, Sprites(walked.Client, "Gura"));
        Assert.Equal(ina, Sprites(walked.Client, "Ina"));
        Assert.Contains("P1Health: 100%", walked.Client);
        Assert.Contains("P2Health: 100%", walked.Client);

        // Player 1 wins the first round, player 2 the second, player 1 the third: the inputs sent over each knock-out stay in
        // its round, so each next round starts alike in both games and the match ends with the same result in both.
        (string Host, string Client) second = await Both(host, KnockOut("d"), client, KnockOutWait);
        // After the knock-out, player 1 has round 1 and Gura is back at the start.
        Assert.Contains("P1Round1: RoundWon", second.Host);
        Assert.Contains("sprite GuraSprite at (-2.50, 0.00) playing Gura_Idle", second.Host);
        SameButTheTimer(second);
        (string Host, string Client) third = await Both(host, KnockOutWait, client, KnockOut("a"));
        // This time the client's player 2 knocks out player 1, walking forward on A.
        Assert.Contains("P2Round1: RoundWon", third.Client);
        Assert.Contains("sprite InaSprite at (2.50, 0.00) playing Ina_Idle", third.Client);
        SameButTheTimer(third);
        (string Host, string Client) ended = await Both(host, KnockOut("d"), client, KnockOutWait);
        Assert.Contains("P2Health: 0%", ended.Host);
        Assert.Contains("P1Round2: RoundWon", ended.Host);
        Assert.Contains("Winner: P1 Wins", ended.Host);
        // After the last round the two screens match in full, timer included.
        Assert.Equal(ended.Host, ended.Client);

        // Both go back to the online menu, the session and its lobby gone; the winner's counts one game won, the loser's
        // none. Back signs out: online play signs in again.
        (string Host, string Client) back = await Both(host, "wait 300", client, "wait 300");
        // Winner and loser each count one game played; only the host's counts one won.
        Assert.Contains("Games Won: 1 | Games Played: 1\ntext  Title: Online\nselected Quick", back.Host);
        Assert.Contains("Games Won: 0 | Games Played: 1\ntext  Title: Online\nselected Quick", back.Client);
        // The session's lobby file is gone.
        Assert.Empty(Lobbies(services));
        // Two downs from Quick Match reach Back and the main menu; opening online play from there
        // shows the sign-in notice again.
        Assert.Contains("Title: Main Menu", host.Type("press downArrow\npress downArrow\npress enter\nwait 10"));
        Assert.Contains("Message: Signing in...", host.Type("press downArrow\npress downArrow\npress enter"));
    }

    [Fact]
    public async Task ThePauseKeyInAnOnlineMatchLeavesItRunningOnBothGames()
    {
        string services = GameSession.TempDir("services");
        using OnlinePlayer host = new OnlinePlayer(services, GameSession.TempDir("p1"));
        using OnlinePlayer client = new OnlinePlayer(services, GameSession.TempDir("p2"));
        host.Type(ToOnline + "\nwait 5\npress enter\nwait 10");
        client.Type(ToOnline + "\nwait 5");
        // 900 frames on each side let the joined match start.
        await Both(host, "wait 900", client, "press enter\nwait 900");

        // Player 1 presses the pause key twice, then walks: no pause online, the walk shows in both games.
        (string Host, string Client) walked = await Both(host, "press escape\nwait 5\npress escape\nwait 5\nhold d\nwait 40\nrelease d\nwait 100",
            client, "wait 154");
        // Escape opens no pause online, and Gura's walk shows alike in both games.
        Assert.DoesNotContain("Paused", walked.Host);
        Assert.Matches(@"GuraSprite at \((-[01]|0)\.\d\d, 0\.00\) playing Gura_Idle", Sprites(walked.Client, "Gura"));
        Assert.Equal(Sprites(walked.Host, "Gura"), Sprites(walked.Client, "Gura"));
    }

    [Fact]
    public async Task WhenOnePlayerQuitsTheGameMidMatchTheOtherIsToldAndGoesBackToTheOnlineMenu()
    {
        string services = GameSession.TempDir("services");
        // Not in a using block, since the host is disposed in the middle of the test.
        OnlinePlayer host = new OnlinePlayer(services, GameSession.TempDir("p1"));
        using OnlinePlayer client = new OnlinePlayer(services, GameSession.TempDir("p2"));
        host.Type(ToOnline + "\nwait 5\npress enter\nwait 10");
        client.Type(ToOnline + "\nwait 5");
        await Both(host, "wait 900", client, "press enter\nwait 900");

        // Player 1 quits the game (Dispose types quit); player 2's game waits for inputs that no longer come.
        host.Dispose();
        // The client shows the disconnect notice within 660 frames of the host quitting.
        Assert.Contains("Message: The opponent disconnected", client.Type("wait 660"));

        // 320 frames later the client is back on the online menu.
        string back = client.Type("wait 320");
        Assert.Contains("Title: Online\nselected Quick", back);
        Assert.Contains("Title: Main Menu", client.Type("press downArrow\npress downArrow\npress enter\nwait 10"));
    }
}
