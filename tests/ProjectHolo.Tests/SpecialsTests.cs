using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

/** Each character's own specials and projectiles in a local match: player 1 on the keyboard against player 2 (Gura) on a gamepad. */
public class SpecialsTests
{
    /** Down, down-forward, forward + Special, facing right. */
    const string KiaraFireBall = "hold s\nwait 2\nhold d\nwait 2\nrelease s\nwait 2\npress i\nrelease d\n";

    /** Down, down + Special: Ina's tako. */
    const string Tako = "press s\nwait 2\nhold s\nwait 1\npress i\nrelease s\n";

    /** Down, down-forward, forward + Special held: Gura's trident, facing right. */
    const string Trident = "hold s\nwait 2\nhold d\nwait 2\nrelease s\nwait 2\nhold i\nrelease d\n";

    /** Player 1 takes Ina (one down from Kiara) on the keyboard. */
    static readonly string ToIna = FightTests.ToFight.Replace("wait 60\npress enter", "wait 60\npress downArrow\nwait 2\npress enter");

    /** Player 1 takes Gura (two down from Kiara) on the keyboard, player 2 Kiara on the gamepad. */
    static readonly string ToGura = FightTests.ToFight.Replace("wait 60\npress enter", "wait 60\npress downArrow\nwait 2\npress downArrow\nwait 2\npress enter").Replace("pad down\nwait 2\npad down\nwait 2\n", "");

    [Fact]
    public void KiaraParriesChargesUpAndAlongThrowsFireballsAndBreathesFirePillars()
    {
        using GameSession game = new GameSession();
        game.Type(FightTests.ToFight);

        // A fireball (600 a hit, at most 3): Gura's Light hits it on the way, which counts as one, so she takes two.
        string fireBall = game.Type(KiaraFireBall + "wait 18\npad buttonWest\nwait 2");
        Assert.Equal("KiaraFireBall_Fly", FightTests.Fighter(fireBall, "KiaraFireBall").State);
        string struck = game.Type("wait 70");
        Assert.Contains("P2Health: 87%", struck);
        Assert.DoesNotContain("KiaraFireBallSprite", struck);
        // The next one (from the pool again) hits her three times, then bursts and goes.
        string again = game.Type(KiaraFireBall + "wait 12");
        Assert.Equal("KiaraFireBall_Fly", FightTests.Fighter(again, "KiaraFireBall").State);
        string thrice = game.Type("wait 60");
        Assert.Contains("P2Health: 69%", thrice);
        Assert.Equal("KiaraFireBall_Burst", FightTests.Fighter(thrice, "KiaraFireBall").State);
        Assert.DoesNotContain("KiaraFireBallSprite", game.Type("wait 15"));

        // Gura walks up; Kiara parries (down, down-back, back + Special) and Gura's Light lands in the window: no damage,
        // the parry's end plays and Gura stays frozen in her Light (15 frames) for 30 frames more.
        string parried = game.Type("padhold left\nwait 90\npadrelease left\nwait 10\nhold s\nwait 2\nhold a\nwait 2\nrelease s\nwait 2\npress i\nrelease a\nwait 2\npad buttonWest\nwait 8");
        Assert.Contains("P1Health: 100%", parried);
        Assert.Equal("Kiara_ParryEnd", FightTests.Fighter(parried, "Kiara").State);
        Assert.Equal("Gura_Light", FightTests.Fighter(game.Type("wait 30"), "Gura").State);

        // Down held, then up + Special: the rising charge launches Kiara and hits for 900.
        string rising = game.Type("wait 40\nhold s\nwait 70\nrelease s\nwait 1\nhold i\npress w\nrelease i\nwait 14");
        var risen = FightTests.Fighter(rising, "Kiara");
        Assert.Equal("Kiara_RisingCharge", risen.State);
        Assert.True(risen.Y > 0.5f, rising);
        Assert.Contains("P2Health: 60%", rising);

        // Back held (Gura following), then forward + Special: the dashing charge goes forward and hits for 1000.
        string before = game.Type("wait 90\nhold a\npadhold left\nwait 70\npadrelease left\nrelease a\nwait 1\nhold i\npress d\nrelease i\nwait 1");
        string dashing = game.Type("wait 14");
        Assert.Equal("Kiara_DashingCharge", FightTests.Fighter(dashing, "Kiara").State);
        Assert.True(FightTests.Fighter(dashing, "Kiara").X > FightTests.Fighter(before, "Kiara").X + 0.8f, dashing);
        Assert.Contains("P2Health: 50%", dashing);

        // Knocked out, Gura loses the round; in the second Kiara has a bar: the EX rising charge takes it and goes higher.
        Assert.Contains("P1MeterLevel: 1", game.Type("wait 40\nhold d\nwait 45\nrelease d\nwait 20\n" + FightTests.Heavies(5)));
        string ex = game.Type("wait 60\nwait 260\nhold s\nwait 70\nrelease s\nwait 1\nhold l\nhold i\npress w\nrelease i\nrelease l\nwait 14");
        var exRisen = FightTests.Fighter(ex, "Kiara");
        Assert.Equal("Kiara_RisingChargeEX", exRisen.State);
        Assert.True(exRisen.Y > risen.Y + 0.5f, ex);
        Assert.Contains("P1MeterLevel: 0", ex);
        Assert.Contains("sprite EXSprite(Clone)", ex);

        // The super takes two bars, more than one round's hits give after an EX: a new match. Back, down-back, down,
        // down-forward, forward + Light: Fire Breath; once the camera has zoomed in, five fire pillars rise along the
        // ground ahead of Kiara, one by one.
        using GameSession super = new GameSession();
        super.Type(FightTests.ToFight);
        Assert.Contains("P1MeterLevel: 2", super.Type("hold d\nwait 45\nrelease d\nwait 20\n" + FightTests.Heavies(9) + "\nwait 320\nhold d\nwait 45\nrelease d\nwait 20\n" + FightTests.Heavies(5)));
        // It spends the bars; Gura is frozen (her Light does not start), the cinematic bars and the super's effect show and
        // the camera zooms in.
        float wide = UnityEngine.Camera.main.orthographicSize;
        string frozen = super.Type("hold a\nwait 2\nhold s\nwait 2\nrelease a\nwait 2\nhold d\nwait 2\nrelease s\nwait 1\nhold j\nwait 1\nrelease j\nrelease d\npad buttonWest\nwait 3");
        Assert.Equal("Kiara_FireBreath", FightTests.Fighter(frozen, "Kiara").State);
        Assert.Equal("Gura_Idle", FightTests.Fighter(frozen, "Gura").State);
        Assert.Contains("P1MeterLevel: 0", frozen);
        Assert.Contains("icon  CinematicBars: CinematicBars", frozen);
        string breath = super.Type("wait 30");
        Assert.Contains("playing HitFX_SuperEffect", breath);
        Assert.True(UnityEngine.Camera.main.orthographicSize < wide);
        Assert.Equal("KiaraFirePillar_Burn", FightTests.Fighter(breath, "KiaraFirePillar").State);
        Assert.Equal(2, Regex.Matches(breath, "sprite KiaraFirePillarSprite").Count);
        string pillars = super.Type("wait 20");
        Assert.Equal(5, Regex.Matches(pillars, "sprite KiaraFirePillarSprite").Count);
        Assert.Equal("Gura_HitStun", FightTests.Fighter(pillars, "Gura").State);
        Assert.Contains("P2Health: 35%", pillars);
        string over = super.Type("wait 40");
        Assert.DoesNotContain("KiaraFirePillarSprite", over);
        Assert.DoesNotContain("CinematicBars", over);
    }

    [Fact]
    public void InaPlacesPortalsUpToTwoThatExplodeOnCommandAndGoWhenSheIsHitRaisesTentacleRowsCallsTakosAndHasHerSuper()
    {
        using (GameSession game = new GameSession())
        {
            game.Type(ToIna);
            const string Qcb = "hold s\nwait 2\nhold a\nwait 2\nrelease s\nwait 2\n";

            // Down, down-back, back + Special places a portal 2 ahead; walking on, a second; the third takes the first's
            // place (two at most) and, placed on Gura, hits her for 300 and closes.
            string one = game.Type(Qcb + "press i\nrelease a\nwait 20");
            Assert.Equal("InaPortal_Open", FightTests.Fighter(one, "InaPortal").State);
            Assert.Equal(2, Regex.Matches(game.Type("hold d\nwait 30\nrelease d\n" + Qcb + "press i\nrelease a\nwait 20"), "sprite InaPortalSprite").Count);
            string three = game.Type("hold d\nwait 30\nrelease d\n" + Qcb + "press i\nrelease a\nwait 20");
            Assert.DoesNotContain("InaPortalSprite at (-0.53", three);
            Assert.Contains("playing InaPortal_Close", three);
            Assert.Contains("P2Health: 97%", three);

            // Down, down-back, back + Light explodes the one left.
            string explode = game.Type(Qcb + "press j\nrelease a\nwait 12");
            Assert.Equal("InaPortal_Explode", FightTests.Fighter(explode, "InaPortal").State);
            Assert.DoesNotContain("InaPortalSprite", game.Type("wait 12"));

            // Placed again, walked past, the portal goes when Gura's Light hits Ina.
            string placed = game.Type("hold a\nwait 30\nrelease a\n" + Qcb + "press i\nrelease a\nwait 20\nhold d\nwait 50\nrelease d");
            Assert.Equal("InaPortal_Open", FightTests.Fighter(placed, "InaPortal").State);
            string hit = game.Type("pad buttonWest\nwait 8");
            Assert.Equal("Ina_HitStun", FightTests.Fighter(hit, "Ina").State);
            Assert.Equal("InaPortal_Close", FightTests.Fighter(hit, "InaPortal").State);
            Assert.DoesNotContain("InaPortalSprite", game.Type("wait 20"));
        }

        using (GameSession game = new GameSession())
        {
            game.Type(ToIna);
            const string Qcf = "hold s\nwait 2\nhold d\nwait 2\nrelease s\nwait 2\n";

            // Down, down-forward, forward + Light: a row of two tentacles from 1.5 ahead, 1.5 apart, one after the other.
            string first = game.Type(Qcf + "press j\nrelease d\nwait 14");
            Assert.Equal("Ina_Tentacle", FightTests.Fighter(first, "Ina").State);
            Assert.Equal(("InaTentacle_Rise", -0.97f), (FightTests.Fighter(first, "InaTentacle").State, FightTests.Fighter(first, "InaTentacle").X));
            Assert.Single(Regex.Matches(first, "sprite InaTentacleSprite"));
            Assert.Equal(2, Regex.Matches(game.Type("wait 10"), "sprite InaTentacleSprite").Count);

            // + Medium: three from 3 ahead; the two that reach Gura hit her for 400 each.
            string medium = game.Type("wait 60\n" + Qcf + "press k\nrelease d\nwait 20");
            Assert.Equal("Ina_TentacleMedium", FightTests.Fighter(medium, "Ina").State);
            Assert.Equal(0.57f, FightTests.Fighter(medium, "InaTentacle").X);
            string row = game.Type("wait 10");
            Assert.Equal(3, Regex.Matches(row, "sprite InaTentacleSprite").Count);
            Assert.Contains("P2Health: 92%", game.Type("wait 50"));

            // With a bar, Heavy held + Light: the EX row, five tentacles, spends it.
            Assert.Contains("P1MeterLevel: 1", game.Type("hold d\nwait 45\nrelease d\nwait 20\n" + FightTests.Heavies(6)));
            string ex = game.Type("wait 60\n" + Qcf + "hold l\npress j\nrelease d\nrelease l\nwait 20");
            var ina = FightTests.Fighter(ex, "Ina");
            Assert.Equal("Ina_TentacleEX", ina.State);
            Assert.Contains("P1MeterLevel: 0", ex);
            string fifth = game.Type("wait 16");
            Assert.Contains(string.Format(CultureInfo.InvariantCulture, "sprite InaTentacleSprite at ({0:0.00}, 0.00)", ina.X + 7.5f), fifth);
            Assert.DoesNotContain("InaTentacleSprite", game.Type("wait 40"));
        }

        using (GameSession game = new GameSession())
        {
            game.Type(ToIna);

            // Down, down + Special: a tako drops 2 ahead and walks to Gura; it lives through her Light (500 of its 800)
            // and her second knocks it up and away.
            Assert.Equal("InaTako_Walk", FightTests.Fighter(game.Type(Tako + "wait 12\npad buttonWest\nwait 20"), "InaTako").State);
            string dead = game.Type("pad buttonWest\nwait 20");
            Assert.Equal("InaTako_Dead", FightTests.Fighter(dead, "InaTako").State);
            Assert.True(FightTests.Fighter(dead, "InaTako").Y > 1f, dead);

            // Out of the pool with its health back (and not pushing Ina as it comes), the next lives through a Light too, then stops 1.5 from Gura and
            // lunges, hitting her for 800, and goes.
            Assert.Equal("InaTako_Walk", FightTests.Fighter(game.Type("wait 200\n" + Tako + "wait 12\npad buttonWest\nwait 20"), "InaTako").State);
            string attack = game.Type("wait 10");
            Assert.Equal(("InaTako_Attack", 1f, -2.5f), (FightTests.Fighter(attack, "InaTako").State, FightTests.Fighter(attack, "InaTako").X, FightTests.Fighter(attack, "Ina").X));
            string lunge = game.Type("wait 40");
            Assert.Contains("P2Health: 92%", lunge);
            Assert.DoesNotContain("InaTakoSprite", lunge);
        }

        using GameSession match = new GameSession();
        match.Type(ToIna);

        // Two bars (a round won and five Heavies more): down, down-forward, forward twice + Light is Ina's super; Gura,
        // frozen, does not start her Light, and the cinematic bars and the super's effect show; it hits Gura for 2500.
        // A portal placed first stays through the round that Ina wins; the next round's reset clears it.
        Assert.Contains("InaPortalSprite", match.Type("hold s\nwait 2\nhold a\nwait 2\nrelease s\nwait 2\npress i\nrelease a\nwait 20\nhold d\nwait 45\nrelease d\nwait 20\n" + FightTests.Heavies(9)));
        Assert.DoesNotContain("InaPortalSprite", match.Type("wait 320"));
        Assert.Contains("P1MeterLevel: 2", match.Type("hold d\nwait 45\nrelease d\nwait 20\n" + FightTests.Heavies(5)));
        string super = match.Type("hold s\nwait 2\nhold d\nwait 2\nrelease s\nwait 2\nrelease d\nhold s\nwait 2\nhold d\nwait 2\nrelease s\nwait 1\npress j\nrelease d\npad buttonWest\nwait 3");
        Assert.Equal("Ina_Super", FightTests.Fighter(super, "Ina").State);
        Assert.Equal("Gura_Idle", FightTests.Fighter(super, "Gura").State);
        Assert.Contains("P1MeterLevel: 0", super);
        Assert.Contains("icon  CinematicBars: CinematicBars", super);
        string landed = match.Type("wait 30");
        Assert.Contains("playing HitFX_SuperEffect", landed);
        Assert.Contains("P2Health: 15%", landed);
    }

    [Fact]
    public void GuraRollsThrowsHerTridentAsLongAsHeldDropsItWhenHitAndHerSuperRaisesTheGreatStrike()
    {
        const string Roll = "hold s\nwait 2\nhold a\nwait 2\nrelease s\nwait 2\npress i\nrelease a\nwait 10";
        using GameSession game = new GameSession();
        game.Type(ToGura);

        // Down, down-back, back + Special: Gura rolls forward (toward Kiara) for 20 frames, then stops.
        var start = FightTests.Fighter(game.Type("wait 1"), "Gura");
        var rolling = FightTests.Fighter(game.Type(Roll), "Gura");
        Assert.Equal("Gura_DodgeRoll", rolling.State);
        Assert.True(rolling.X > start.X + 1f, rolling.ToString());
        var stopped = FightTests.Fighter(game.Type("wait 30"), "Gura");
        string still = game.Type("wait 10");
        Assert.Equal(stopped.X, FightTests.Fighter(still, "Gura").X);

        // With a bar (after knocking Kiara out), Heavy held: the EX roll spends it.
        Assert.Contains("P1MeterLevel: 1", game.Type("hold d\nwait 45\nrelease d\nwait 20\n" + FightTests.Heavies(9) + "\nwait 320"));
        string ex = game.Type(Roll.Replace("press i", "hold l\npress i").Replace("wait 10", "release l\nwait 10"));
        Assert.Equal("Gura_DodgeRollEX", FightTests.Fighter(ex, "Gura").State);
        Assert.Contains("P1MeterLevel: 0", ex);
        Assert.Contains("sprite EXSprite(Clone)", ex);

        // Down, down-forward, forward + Special held: the trident, held up, turns toward Kiara; let go after 14 frames it
        // flies at 10 a second and hits for 600; held 60 frames, at 15 and for 1200.
        string thrown = game.Type("wait 60\nhold a\nwait 60\nrelease a\n" + Trident + "wait 14\nrelease i\nwait 10");
        var gura = FightTests.Fighter(thrown, "Gura");
        var fast = FightTests.Fighter(thrown, "GuraTrident");
        Assert.Equal("Gura_Trident", gura.State);
        Assert.True(fast.Y < 1.5f, "aimed down at Kiara from the launch point's 1.5: " + thrown);
        Assert.Contains("P2Health: 94%", game.Type("wait 20"));
        string held = game.Type("wait 60\n" + Trident + "wait 60\nrelease i\nwait 10");
        var faster = FightTests.Fighter(held, "GuraTrident");
        Assert.True(faster.X - FightTests.Fighter(held, "Gura").X > fast.X - gura.X + 0.4f, thrown + held);
        Assert.Contains("P2Health: 82%", game.Type("wait 20"));

        // Hit while holding it (Kiara walks up and lands a Light), Gura drops it: it flies straight up, then falls.
        string dropped = game.Type("wait 60\npadhold left\nwait 60\npadrelease left\nwait 5\n" + Trident + "wait 14\npad buttonWest\nwait 10");
        Assert.Equal("Gura_HitStun", FightTests.Fighter(dropped, "Gura").State);
        var dropping = FightTests.Fighter(dropped, "GuraTrident");
        var up = FightTests.Fighter(game.Type("wait 20"), "GuraTrident");
        Assert.Equal(dropping.X, up.X);
        Assert.True(up.Y > dropping.Y + 1f);
        Assert.True(FightTests.Fighter(game.Type("wait 100"), "GuraTrident").Y < up.Y - 2f);
        Assert.Contains("P2Health: 82%", game.Type("wait 1"));

        // A new match for two bars: down, down-forward, forward + Light + Special, the super: once the camera has zoomed in,
        // the great strike rises where Gura stands and hits Kiara for 2500, then goes back to the pool.
        using GameSession super = new GameSession();
        super.Type(ToGura);
        Assert.Contains("P1MeterLevel: 2", super.Type("hold d\nwait 45\nrelease d\nwait 20\n" + FightTests.Heavies(9) + "\nwait 320\nhold d\nwait 45\nrelease d\nwait 20\n" + FightTests.Heavies(5)));
        string begun = super.Type("hold s\nwait 2\nhold d\nwait 2\nrelease s\nwait 1\nhold j\nhold i\nwait 1\nrelease i\nrelease j\nrelease d\nwait 3");
        Assert.Equal("Gura_SakamataStrike", FightTests.Fighter(begun, "Gura").State);
        Assert.Contains("P1MeterLevel: 0", begun);
        Assert.Contains("P2Health: 40%", begun);
        string strike = super.Type("wait 40");
        Assert.Equal("GreatSakamataStrike_Strike", FightTests.Fighter(strike, "GreatSakamataStrike").State);
        Assert.Equal("Kiara_HitStun", FightTests.Fighter(strike, "Kiara").State);
        Assert.Contains("P2Health: 15%", strike);
        Assert.DoesNotContain("GreatSakamataStrikeSprite", super.Type("wait 40"));
    }

    [Fact]
    public void AProjectileLeavingTheWorldGoesBackToThePoolAndFiresAgain()
    {
        using GameSession game = new GameSession();
        game.Type(FightTests.ToFight);

        // Gura jumps over Kiara's fireball; it flies on past the wall (at 10) and goes at 11, back to the pool.
        string over = game.Type(KiaraFireBall + "wait 20\npad up\nwait 10");
        Assert.True(FightTests.Fighter(over, "Gura").Y > 1f, over);
        string flying = game.Type("wait 70");
        Assert.InRange(FightTests.Fighter(flying, "KiaraFireBall").X, 10f, 11f);
        string gone = game.Type("wait 10");
        Assert.DoesNotContain("KiaraFireBallSprite", gone);
        Assert.Contains("P2Health: 100%", gone);

        // Fired again, it comes out of the pool at Kiara's hand and flies again.
        string again = game.Type(KiaraFireBall + "wait 12");
        var fireBall = FightTests.Fighter(again, "KiaraFireBall");
        Assert.Equal(("KiaraFireBall_Fly", 1f), (fireBall.State, fireBall.Y));
        Assert.InRange(fireBall.X, -1.5f, -0.5f);
        Assert.Single(Regex.Matches(again, "sprite KiaraFireBallSprite"));
    }

    [Fact]
    public void AFireballOrATentacleFromTheRightPushesGuraAwayFromItsOwner()
    {
        // Jumped over Gura, Kiara faces left: her fireball (down, down-back, back + Special) pushes Gura on to the left.
        const string OverGura = "hold d\nwait 50\npress w\nwait 60\nrelease d\nwait 30";
        using (GameSession game = new GameSession())
        {
            game.Type(FightTests.ToFight);
            float before = FightTests.Fighter(game.Type(OverGura), "Gura").X;
            string hit = game.Type("hold s\nwait 2\nhold a\nwait 2\nrelease s\nwait 2\npress i\nrelease a\nwait 48");
            Assert.Contains("P2Health: 82%", hit);
            Assert.True(FightTests.Fighter(hit, "Gura").X < before - 0.5f, hit);
        }

        // Ina's tentacle (down, down-back, back + Light) likewise.
        using GameSession ina = new GameSession();
        ina.Type(ToIna);
        float start = FightTests.Fighter(ina.Type(OverGura), "Gura").X;
        string struck = ina.Type("hold s\nwait 2\nhold a\nwait 2\nrelease s\nwait 2\npress j\nrelease a\nwait 30");
        Assert.Contains("P2Health: 96%", struck);
        Assert.True(FightTests.Fighter(struck, "Gura").X < start, struck);
    }

    [Fact]
    public void ATakoComesOutWhereItIsSentAndDragsNothingOnItsWay()
    {
        using GameSession game = new GameSession();
        game.Type(ToIna);

        // Ina walks past the middle (Gura backing away); her tako, made at the origin, comes out 2 ahead of her and does
        // not drag her along.
        var before = FightTests.Fighter(game.Type("hold d\npadhold right\nwait 50\nrelease d\npadrelease right\nwait 10\n" + Tako + "wait 4"), "Ina");
        string called = game.Type("wait 8");
        Assert.Equal(before.X, FightTests.Fighter(called, "Ina").X);
        Assert.InRange(FightTests.Fighter(called, "InaTako").X, before.X + 2f, before.X + 2.1f);
    }

    [Fact]
    public void ATridentBackFromThePoolIsHeldItsTenFramesBeforeItFlies()
    {
        using GameSession game = new GameSession();
        game.Type(ToGura);

        // Thrown, the trident flies out of the world and back to the pool; out again, with Special let go as soon as it
        // shows, it stays in Gura's hand for its 10 frames, then flies.
        Assert.DoesNotContain("GuraTridentSprite", game.Type(Trident + "wait 14\nrelease i\nwait 150"));
        var shown = FightTests.Fighter(game.Type(Trident + "wait 6"), "GuraTrident");
        var held = FightTests.Fighter(game.Type("release i\nwait 6"), "GuraTrident");
        Assert.Equal(shown.X, held.X);
        Assert.True(FightTests.Fighter(game.Type("wait 6"), "GuraTrident").X > held.X + 0.5f);
    }
}
