using System.Text.RegularExpressions;
using Xunit;

/** Playing against the computer: only the keyboard is there, so player 1 picks both characters and the computer plays
 * player 2's. Nothing is pressed for the computer; what it does is random, so the tests watch the screen every few frames
 * until it has done what they look for. */
public class ComputerTests
{
    /** Local versus with the keyboard alone: it takes player 1's side, picks Kiara with her first colour, then the
     * computer's Gura (the grid's third) with hers; the first stage, Atlantis. The match's pre-game has begun. */
    const string ToMatch = "press enter\nwait 90\npress enter\nwait 5\npress leftArrow\nwait 2\npress enter\nwait 60\n"
        + "press enter\nwait 2\npress enter\nwait 2\npress downArrow\nwait 2\npress downArrow\nwait 2\npress enter\nwait 2\npress enter\nwait 50\n"
        + "press enter\nwait 70";

    [Fact]
    public void PlayerPicksBothCharactersAndTheComputerApproachesAttacksReactsToHitsAndTheMatchRunsToItsResult()
    {
        using GameSession game = new GameSession();
        Assert.Contains("Player: Player 2\ntext  CharacterName: Kiara", game.Type(ToMatch.Substring(0, ToMatch.IndexOf("press downArrow"))));

        string start = game.Type(ToMatch.Substring(ToMatch.IndexOf("press downArrow")));
        Assert.Contains("P2Name: Gura", start);
        Assert.Equal((2.5f, 0f, "Gura_Idle"), FightTests.Fighter(start, "Gura"));

        // Once the fight begins, with no key pressed for her, Gura comes toward Kiara and attacks; Kiara's health goes down.
        bool walked = false, attacked = false;
        string screen = start;
        for (int i = 0; i < 240 && !(walked && attacked && FightTests.Bar(screen, "P1Health") < 100); i++)
        {
            screen = game.Type("wait 5");
            var gura = FightTests.Fighter(screen, "Gura");
            walked |= gura.X < 2f && Regex.IsMatch(gura.State, "^Gura_(WalkForward|Dash)$");
            attacked |= Regex.IsMatch(gura.State, "^Gura_(Crouch|Air)?(Light|Medium|Heavy)$");
        }
        Assert.True(walked && attacked, screen);
        Assert.True(FightTests.Bar(screen, "P1Health") < 100, screen);

        // Kiara walks up and hits: Gura is stunned (or blocks).
        string reaction = "";
        for (int i = 0; i < 10 && !Regex.IsMatch(reaction, "^Gura_(HitStun|\\w*Block\\w*)$"); i++)
        {
            reaction = FightTests.Fighter(game.Type("wait 30\nhold d\nwait 20\nrelease d\npress j\nwait 8"), "Gura").State;
        }
        Assert.Matches("^Gura_(HitStun|\\w*Block\\w*)$", reaction);

        // Standing still from here, the rounds run out and the match ends with its winner, then character select.
        string result = "";
        for (int i = 0; i < 500 && !result.Contains("Winner: "); i++)
        {
            result = game.Type("wait 30");
        }
        Assert.Contains("Winner: ", result);
        Assert.Contains("Title: Character Select", game.Type("wait 700"));
    }

    [Fact]
    public void WalkingInTheComputerBlocksMostOfThePlayersHits()
    {
        using GameSession game = new GameSession();
        string screen = game.Type(ToMatch + "\nwait 1");

        // Each time Gura walks in on Kiara, Kiara walks in too with a Light: Gura holds back and blocks most of them, until
        // the match is over.
        int blocked = 0, hit = 0;
        for (int i = 0; i < 6000 && blocked + hit < 20 && screen.Contains("GuraSprite"); i++, screen = game.Type("wait 1"))
        {
            var gura = FightTests.Fighter(screen, "Gura");
            if (gura.State == "Gura_WalkForward" && gura.X - FightTests.Fighter(screen, "Kiara").X is > 0f and < 3.2f)
            {
                string state = FightTests.Fighter(game.Type("hold d\npress j\nwait 8\nrelease d"), "Gura").State;
                blocked += state == "Gura_Block" ? 1 : 0;
                hit += state == "Gura_HitStun" ? 1 : 0;
            }
        }
        Assert.True(blocked > hit, blocked + " blocked, " + hit + " hit");
    }
}
