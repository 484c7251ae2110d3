using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

/** The fight in a local match: player 1 (Kiara) on the keyboard against player 2 (Gura) on a gamepad, as the jobs go. */
public class FightTests
{
    /** As in MatchTests, then on until the first round's fight has begun. */
    const string ToFight = "plug gamepad\npress enter\nwait 90\npress enter\nwait 5\npress leftArrow\npad right\npress enter\nwait 60\n"
        + "press enter\nwait 2\npress enter\nwait 2\npad down\nwait 2\npad down\nwait 2\npad buttonSouth\nwait 2\npad buttonSouth\nwait 50\n"
        + "pad buttonSouth\nwait 70\nwait 520";

    /** Where the screen shows a character's sprite and the state it plays. */
    static (float X, float Y, string State) Fighter(string screen, string name)
    {
        Match match = Regex.Match(screen, "sprite " + name + "Sprite at \\((-?[0-9.]+), (-?[0-9.]+)\\) playing (\\S+)");
        Assert.True(match.Success, screen);
        return (float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture), match.Groups[3].Value);
    }

    [Fact]
    public void FightersWalkCrouchJumpDoubleJumpDashOnTheGroundAndInTheAirAndKeepFacingEachOther()
    {
        using GameSession game = new GameSession();
        game.Type(ToFight);

        var walk = Fighter(game.Type("hold d\nwait 20"), "Kiara");
        Assert.Equal("Kiara_WalkForward", walk.State);
        Assert.True(walk.X > -2f);

        // Jumping forward over Gura: once across, holding right walks Kiara back, and Gura, turned too, walks forward to the right.
        string across = game.Type("wait 30\npress w\nwait 60\npadhold right\nwait 5");
        var kiara = Fighter(across, "Kiara");
        var gura = Fighter(across, "Gura");
        Assert.True(kiara.X > gura.X, across);
        Assert.Equal("Kiara_WalkBack", kiara.State);
        Assert.Equal("Gura_WalkForward", gura.State);

        Assert.Equal("Kiara_Crouch", Fighter(game.Type("release d\npadrelease right\nhold s\nwait 5"), "Kiara").State);

        var jump = Fighter(game.Type("release s\nwait 10\npress w\nwait 15"), "Kiara");
        Assert.True(jump.Y > 1f);
        var doubleJump = Fighter(game.Type("press w\nwait 10"), "Kiara");
        Assert.True(doubleJump.Y > 3f, "a single jump tops out at 3: " + doubleJump.Y);
        var landed = Fighter(game.Type("wait 60"), "Kiara");
        Assert.Equal(("Kiara_Idle", 0f), (landed.State, landed.Y));

        // Kiara faces left now: the dash goes left, the back dash (holding right) right.
        var dash = Fighter(game.Type("press o\nwait 6"), "Kiara");
        Assert.Equal("Kiara_Dash", dash.State);
        Assert.True(dash.X < landed.X - 0.5f);
        var backDash = Fighter(game.Type("wait 30\nhold d\npress o\nwait 6\nrelease d"), "Kiara");
        Assert.Equal("Kiara_BackDash", backDash.State);

        string airDash = game.Type("wait 30\npress w\nwait 12\npress o\nwait 4");
        Assert.Equal("Kiara_AirDash", Fighter(airDash, "Kiara").State);
        Assert.Contains("playing HitFX_Dash", airDash);
    }

    [Fact]
    public void LightMediumAndHeavyStandingCrouchingAndInTheAirHitInReachForTheirDamageWithHitFreezeHitstunKnockbackAndCornerPush()
    {
        using GameSession game = new GameSession();
        game.Type(ToFight);

        string whiff = game.Type("press j\nwait 20");
        Assert.Contains("P2Health: 100%", whiff);
        Assert.Equal("Gura_Idle", Fighter(whiff, "Gura").State);

        // Light: 500 of 10000. The hit-freeze holds both for 4 frames (Gura's sprite shakes in place), then Gura is pushed away in hitstun.
        string hit = game.Type("hold d\nwait 45\nrelease d\nwait 20\npress j\nwait 6");
        Assert.Contains("P2Health: 95%", hit);
        Assert.Equal("Kiara_Light", Fighter(hit, "Kiara").State);
        var frozen = Fighter(hit, "Gura");
        Assert.Equal("Gura_HitStun", frozen.State);
        Assert.InRange(frozen.X, 2.44f, 2.56f);
        var pushed = Fighter(game.Type("wait 8"), "Gura");
        Assert.Equal("Gura_HitStun", pushed.State);
        Assert.True(pushed.X > 2.56f);
        Assert.Equal("Gura_Idle", Fighter(game.Type("wait 30"), "Gura").State);

        Assert.Contains("P2Health: 87%", game.Type("hold d\nwait 20\nrelease d\npress k\nwait 40"));
        string heavy = game.Type("hold d\nwait 20\nrelease d\npress l\nwait 60");
        Assert.Contains("P2Health: 75%", heavy);
        Assert.Contains("P1Health: 100%", heavy);

        // Crouching Light takes 400, Light in the air (coming down next to Gura) 400.
        string crouching = game.Type("hold d\nwait 20\nrelease d\nhold s\nwait 2\npress j\nwait 8\nrelease s");
        Assert.Equal("Kiara_CrouchLight", Fighter(crouching, "Kiara").State);
        Assert.Contains("P2Health: 71%", crouching);
        string air = game.Type("wait 40\nhold d\nwait 20\nrelease d\nwait 5\npress w\nwait 34\npress j\nwait 6");
        Assert.Equal("Kiara_AirLight", Fighter(air, "Kiara").State);
        Assert.Contains("P2Health: 67%", air);

        // Gura backed into the corner: the hit cannot push her, so the push goes to Kiara.
        string cornered = game.Type("wait 60\npadhold right\nhold d\nwait 170\npadrelease right\nwait 10\nrelease d\nwait 10\npress j\nwait 6");
        var hitter = Fighter(cornered, "Kiara");
        Assert.Equal("Kiara_Light", hitter.State);
        Assert.Contains("P2Health: 62%", cornered);
        string afterPush = game.Type("wait 15");
        Assert.InRange(Fighter(afterPush, "Gura").X, 9.4f, 10f);
        Assert.True(Fighter(afterPush, "Kiara").X < hitter.X - 0.2f, afterPush);
    }
}
