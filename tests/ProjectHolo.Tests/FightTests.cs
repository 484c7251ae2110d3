using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/** The fight in a local match: player 1 (Kiara) on the keyboard against player 2 (Gura) on a gamepad, as the jobs go. */
public class FightTests
{
    /** As in MatchTests, then on until the first round's fight has begun. */
    internal const string ToFight = MatchTests.ToMatch + "\nwait 520";

    /** Where the screen shows a character's sprite and the state it plays. */
    internal static (float X, float Y, string State) Fighter(string screen, string name)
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
    public void TheAirBackDashGoesBackFacingEitherWay()
    {
        using GameSession game = new GameSession();
        game.Type(ToFight);

        // Both jump and dash holding back: Kiara, facing right, to the left; Gura, facing left, to the right.
        string dashed = game.Type("press w\npad up\nwait 12\nhold a\npadhold right\npress o\npad rightShoulder\nwait 10");
        var kiara = Fighter(dashed, "Kiara");
        var gura = Fighter(dashed, "Gura");
        Assert.Equal("Kiara_AirBackDash", kiara.State);
        Assert.True(kiara.X < -3f, dashed);
        Assert.Equal("Gura_AirBackDash", gura.State);
        Assert.True(gura.X > 3f, dashed);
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
        // The camera follows the middle between the two, far from the stage's center.
        float middle = (Fighter(afterPush, "Kiara").X + Fighter(afterPush, "Gura").X) / 2f;
        Assert.InRange(UnityEngine.Camera.main.transform.position.x, middle - 0.05f, middle + 0.05f);
    }

    [Fact]
    public void HoldingBackBlocksHighAndLowAsTheHeightDemandsWithChipDamageAndPushBlock()
    {
        using GameSession game = new GameSession();
        game.Type(ToFight);

        // Gura walks up; Kiara holds back against a standing Light: blocked, for a chip of 5% of its 500 (25, still 100%).
        string high = game.Type("padhold left\nwait 90\npadrelease left\nwait 10\nhold a\npad buttonWest\nwait 8");
        Assert.Equal("Kiara_Block", Fighter(high, "Kiara").State);
        Assert.Contains("P1Health: 100%", high);

        // A crouching Light is low: standing, holding back does not block it (400 of 10000).
        string low = game.Type("release a\nwait 20\npadhold left\nwait 20\npadhold down\nwait 3\nhold a\npad buttonWest\nwait 8\npadrelease down");
        Assert.Equal("Gura_CrouchLight", Fighter(low, "Gura").State);
        Assert.Equal("Kiara_HitStun", Fighter(low, "Kiara").State);
        Assert.Contains("P1Health: 96%", low);
        // Gura's meter: 3/4 of the 400 that hit and 1/5 of the blocked Light's chip, not of its 500: 305 of 24000.
        Assert.Equal(1, Bar(low, "P2MeterFill"));

        // Crouching and holding back blocks the crouching Heavy; the chip is 5% of its 1100.
        string crouched = game.Type("release a\nwait 40\npadhold left\nwait 30\npadhold down\nwait 3\nhold s\nhold a\npad buttonEast\nwait 14");
        Assert.Equal("Gura_CrouchHeavy", Fighter(crouched, "Gura").State);
        Assert.Equal("Kiara_Block", Fighter(crouched, "Kiara").State);
        Assert.Contains("P1Health: 95%", crouched);

        // Special while blocking pushes Gura away.
        var gura = Fighter(crouched, "Gura");
        string pushed = game.Type("press i\nwait 12");
        Assert.Equal("Kiara_PushBlock", Fighter(pushed, "Kiara").State);
        Assert.True(Fighter(pushed, "Gura").X > gura.X + 0.5f, pushed);
    }

    [Fact]
    public void GrabHoldsAGroundedOpponentAndThrowsUnlessTheGrabbedSideBreaksIt()
    {
        using GameSession game = new GameSession();
        game.Type(ToFight);

        // The Grab key (Light + Special) next to Gura holds her; her own grab input breaks it and pushes Kiara away.
        string held = game.Type("hold d\nwait 45\nrelease d\nwait 20\npress u\nwait 4");
        Assert.Equal("Gura_Grabbed", Fighter(held, "Gura").State);
        var kiara = Fighter(held, "Kiara");
        string broken = game.Type("pad leftShoulder\nwait 4");
        Assert.Equal("Gura_GrabTech", Fighter(broken, "Gura").State);
        Assert.Equal("Kiara_GrabBreak", Fighter(broken, "Kiara").State);
        string after = game.Type("wait 30");
        Assert.True(Fighter(after, "Kiara").X < kiara.X - 1f, after);
        Assert.Contains("P2Health: 100%", after);

        // Not broken, the throw lands: 1000 of 10000.
        string thrown = game.Type("hold d\nwait 40\nrelease d\nwait 5\npress u\nwait 40");
        Assert.Equal("Kiara_Throw", Fighter(thrown, "Kiara").State);
        Assert.Equal("Gura_HitStun", Fighter(thrown, "Gura").State);
        Assert.Contains("P2Health: 90%", thrown);

        // Light let go as Special goes down is no second press: no grab; nor is Medium let go as Heavy goes down a dash.
        Assert.Equal("Kiara_Idle", Fighter(game.Type("wait 60\nhold j\nwait 30\nrelease j\npress i\nwait 4"), "Kiara").State);
        Assert.Equal("Kiara_Heavy", Fighter(game.Type("wait 40\nhold k\nwait 40\nrelease k\npress l\nwait 6"), "Kiara").State);
    }

    [Fact]
    public void BurstWithAllFourButtonsWhenFullEmptiesTheGauge()
    {
        using GameSession game = new GameSession();
        game.Type(ToFight);

        string burst = game.Type("press p\nwait 3");
        Assert.Equal("Kiara_Burst", Fighter(burst, "Kiara").State);
        Assert.Contains("P1Burst: 0%", burst);

        // Not full again yet: the four buttons are only buttons (Light + Special grabs).
        string again = game.Type("wait 40\npress p\nwait 3");
        Assert.Equal("Kiara_Grab", Fighter(again, "Kiara").State);
        Assert.Contains("P1Burst: 1%", again);
    }

    /** What a bar on the screen shows, in percent. */
    internal static int Bar(string screen, string name)
    {
        Match match = Regex.Match(screen, "bar   " + name + ": ([0-9]+)%");
        Assert.True(match.Success, screen);
        return int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
    }

    /** Heavy, then walking back up to Gura, the given number of times. */
    internal static string Heavies(int count)
    {
        return string.Concat(Enumerable.Repeat("press l\nwait 60\nhold d\nwait 20\nrelease d\n", count)) + "wait 1";
    }

    [Fact]
    public void MeterGrowsWithHitsGivenAndTakenAndAnEXMoveSpendsABar()
    {
        using GameSession game = new GameSession();
        game.Type(ToFight);

        // A Heavy that lands gives Kiara 3/4 of its 1200 damage as meter and Gura 2/5 (of 24000, four bars of 6000).
        string hit = game.Type("hold d\nwait 45\nrelease d\nwait 20\n" + Heavies(1));
        Assert.Equal((4, 2), (Bar(hit, "P1MeterFill"), Bar(hit, "P2MeterFill")));
        Assert.Contains("P1MeterLevel: 0", hit);

        string bar = game.Type(Heavies(6));
        Assert.Contains("P1MeterLevel: 1", bar);

        // Down, down-back, back with Heavy held + Special: the EX Parry takes the bar and shows its outline and trail.
        string ex = game.Type("hold s\nwait 2\nhold a\nwait 2\nrelease s\nwait 2\nhold l\npress i\nrelease a\nrelease l\nwait 3");
        Assert.Equal("Kiara_ParryEX", Fighter(ex, "Kiara").State);
        Assert.Contains("sprite EXSprite(Clone)", ex);
        Assert.Contains("P1MeterLevel: 0", ex);
        Assert.Equal(1, Bar(ex, "P1MeterFill"));
    }

    [Fact]
    public void ComboCounterCountsTheHitsScalesTheDamageAfterTheFourthResetsWhenHitstunEndsAndGoesAfterTheCombo()
    {
        using GameSession game = new GameSession();
        game.Type(ToFight);

        // Five Lights chained on hit: 500 each for four hits; the fifth is scaled by 0.85 twice (the attack and the character
        // each apply the combo's scale): 4 x 500 + 361.
        string combo = game.Type("hold d\nwait 65\nrelease d\nwait 5\n" + string.Concat(Enumerable.Repeat("press j\nwait 6\n", 5)) + "wait 8");
        Assert.Contains("P1ComboCount: 5", combo);
        Assert.Contains("P1ComboDamage: 2361", combo);

        // Once Gura stands again the count starts over: two more Lights are a combo of 2.
        string again = game.Type("wait 40\nhold d\nwait 30\nrelease d\npress j\nwait 6\npress j\nwait 12");
        Assert.Contains("P1ComboCount: 2", again);
        Assert.Contains("P1ComboDamage: 1000", again);
        Assert.DoesNotContain("P1Combo", game.Type("wait 60"));
    }

    [Fact]
    public void AKnockOutToExactlyZeroEndsTheRound()
    {
        using GameSession game = new GameSession();
        game.Type(ToFight);

        // Light, Medium, Heavy: 500 + 800 + 1200, a quarter of Gura's 10000; the fourth string leaves her at exactly 0.
        string knockOut = game.Type("hold d\nwait 45\nrelease d\nwait 20\n"
            + string.Concat(Enumerable.Repeat("press j\nwait 6\npress k\nwait 10\npress l\nwait 60\nhold d\nwait 30\nrelease d\n", 4)));
        Assert.Contains("P2Health: 0%", knockOut);
        Assert.Contains("P1Round1: RoundWon", knockOut);
    }

    [Fact]
    public void KnockOutsWinTheRoundsAndTheMatch()
    {
        using GameSession game = new GameSession();
        game.Type(ToFight);

        // Nine Heavies (1200 each) knock Gura out: the round is Kiara's and the second begins.
        string knockOut = game.Type("hold d\nwait 45\nrelease d\nwait 20\n" + Heavies(9));
        Assert.Contains("P2Health: 0%", knockOut);
        Assert.Contains("P1Round1: RoundWon", knockOut);
        Assert.Contains("P2Round1: RoundNotWon", knockOut);
        string second = game.Type("wait 60");
        Assert.Contains("RoundCount: 2", second);
        Assert.Contains("P2Health: 100%", second);

        // Knocked out again, Gura loses the match.
        string result = game.Type("wait 260\nhold d\nwait 45\nrelease d\nwait 20\n" + Heavies(9) + "\nwait 60");
        Assert.Contains("P1Round2: RoundWon", result);
        Assert.Contains("P2Round2: RoundNotWon", result);
        Assert.Contains("Winner: P1 Wins", result);
        Assert.Contains("playing Kiara_Win", result);
    }
}
