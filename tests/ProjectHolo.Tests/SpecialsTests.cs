using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/** Each character's own specials and projectiles in a local match: player 1 on the keyboard against player 2 (Gura) on a gamepad. */
public class SpecialsTests
{
    /** As in FightTests: Kiara against Gura, on until the first round's fight has begun. */
    const string ToFight = "plug gamepad\npress enter\nwait 90\npress enter\nwait 5\npress leftArrow\npad right\npress enter\nwait 60\n"
        + "press enter\nwait 2\npress enter\nwait 2\npad down\nwait 2\npad down\nwait 2\npad buttonSouth\nwait 2\npad buttonSouth\nwait 50\n"
        + "pad buttonSouth\nwait 70\nwait 520";

    /** Down, down-forward, forward + Special, facing right. */
    const string KiaraFireBall = "hold s\nwait 2\nhold d\nwait 2\nrelease s\nwait 2\npress i\nrelease d\n";

    static (float X, float Y, string State) Sprite(string screen, string name)
    {
        Match match = Regex.Match(screen, "sprite " + name + "Sprite at \\((-?[0-9.]+), (-?[0-9.]+)\\) playing (\\S+)");
        Assert.True(match.Success, screen);
        return (float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture), match.Groups[3].Value);
    }

    /** Heavy, then walking back up to Gura, the given number of times. */
    static string Heavies(int count)
    {
        return string.Concat(Enumerable.Repeat("press l\nwait 60\nhold d\nwait 20\nrelease d\n", count)) + "wait 1";
    }

    [Fact]
    public void KiaraParriesChargesUpAndAlongThrowsFireballsAndBreathesFirePillars()
    {
        using GameSession game = new GameSession();
        game.Type(ToFight);

        // A fireball (600 a hit, at most 3): Gura's Light hits it on the way, which counts as one, so she takes two.
        string fireBall = game.Type(KiaraFireBall + "wait 18\npad buttonWest\nwait 2");
        Assert.Equal("KiaraFireBall_Fly", Sprite(fireBall, "KiaraFireBall").State);
        string struck = game.Type("wait 70");
        Assert.Contains("P2Health: 87%", struck);
        Assert.DoesNotContain("KiaraFireBallSprite", struck);
        // The next one (from the pool again) hits her three times, then bursts and goes.
        string again = game.Type(KiaraFireBall + "wait 12");
        Assert.Equal("KiaraFireBall_Fly", Sprite(again, "KiaraFireBall").State);
        string thrice = game.Type("wait 60");
        Assert.Contains("P2Health: 69%", thrice);
        Assert.Equal("KiaraFireBall_Burst", Sprite(thrice, "KiaraFireBall").State);
        Assert.DoesNotContain("KiaraFireBallSprite", game.Type("wait 15"));

        // Gura walks up; Kiara parries (down, down-back, back + Special) and Gura's Light lands in the window: no damage,
        // the parry's end plays and Gura stays frozen in her Light (15 frames) for 30 frames more.
        string parried = game.Type("padhold left\nwait 90\npadrelease left\nwait 10\nhold s\nwait 2\nhold a\nwait 2\nrelease s\nwait 2\npress i\nrelease a\nwait 2\npad buttonWest\nwait 8");
        Assert.Contains("P1Health: 100%", parried);
        Assert.Equal("Kiara_ParryEnd", Sprite(parried, "Kiara").State);
        Assert.Equal("Gura_Light", Sprite(game.Type("wait 30"), "Gura").State);

        // Down held, then up + Special: the rising charge launches Kiara and hits for 900.
        string rising = game.Type("wait 40\nhold s\nwait 70\nrelease s\nwait 1\nhold i\npress w\nrelease i\nwait 14");
        var risen = Sprite(rising, "Kiara");
        Assert.Equal("Kiara_RisingCharge", risen.State);
        Assert.True(risen.Y > 0.5f, rising);
        Assert.Contains("P2Health: 60%", rising);

        // Back held (Gura following), then forward + Special: the dashing charge goes forward and hits for 1000.
        string before = game.Type("wait 90\nhold a\npadhold left\nwait 70\npadrelease left\nrelease a\nwait 1\nhold i\npress d\nrelease i\nwait 1");
        string dashing = game.Type("wait 14");
        Assert.Equal("Kiara_DashingCharge", Sprite(dashing, "Kiara").State);
        Assert.True(Sprite(dashing, "Kiara").X > Sprite(before, "Kiara").X + 0.8f, dashing);
        Assert.Contains("P2Health: 50%", dashing);

        // Knocked out, Gura loses the round; in the second Kiara has a bar: the EX rising charge takes it and goes higher.
        Assert.Contains("P1MeterLevel: 1", game.Type("wait 40\nhold d\nwait 45\nrelease d\nwait 20\n" + Heavies(5)));
        string ex = game.Type("wait 60\nwait 260\nhold s\nwait 70\nrelease s\nwait 1\nhold l\nhold i\npress w\nrelease i\nrelease l\nwait 14");
        var exRisen = Sprite(ex, "Kiara");
        Assert.Equal("Kiara_RisingChargeEX", exRisen.State);
        Assert.True(exRisen.Y > risen.Y + 0.5f, ex);
        Assert.Contains("P1MeterLevel: 0", ex);
        Assert.Contains("sprite EXSprite(Clone)", ex);

        // The super takes two bars, more than one round's hits give after an EX: a new match. Back, down, forward + Special:
        // Fire Breath; once the camera has zoomed in, five fire pillars rise along the ground ahead of Kiara, one by one.
        using GameSession super = new GameSession();
        super.Type(ToFight);
        Assert.Contains("P1MeterLevel: 2", super.Type("hold d\nwait 45\nrelease d\nwait 20\n" + Heavies(9) + "\nwait 320\nhold d\nwait 45\nrelease d\nwait 20\n" + Heavies(5)));
        string breath = super.Type("hold a\nwait 2\nhold s\nwait 2\nrelease a\nwait 2\nhold d\nwait 2\nrelease s\nhold i\nwait 1\nrelease i\nrelease d\nwait 33");
        Assert.Equal("Kiara_FireBreath", Sprite(breath, "Kiara").State);
        Assert.Equal("KiaraFirePillar_Burn", Sprite(breath, "KiaraFirePillar").State);
        Assert.Equal(2, Regex.Matches(breath, "sprite KiaraFirePillarSprite").Count);
        string pillars = super.Type("wait 20");
        Assert.Equal(5, Regex.Matches(pillars, "sprite KiaraFirePillarSprite").Count);
        Assert.Equal("Gura_HitStun", Sprite(pillars, "Gura").State);
        Assert.Contains("P2Health: 35%", pillars);
        Assert.DoesNotContain("KiaraFirePillarSprite", super.Type("wait 40"));
    }
}
