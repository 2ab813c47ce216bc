/*
 * Drives the whole game through scripted input lines with GameDriver.Play, and checks the shared
 * static ScreenManager.colMan state inside an Action passed with the script. Scripts are built by
 * chaining Then onto GameDriver.ToMainMenu, so the race tests share the prefix up to the mode menu
 * and, for series races, through the countdown. Each test sets a flag inside its Action and
 * asserts it afterward, so an Action that never runs fails the test instead of passing. The
 * friction test overwrites a content file for its run and restores it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelbeTro;
using DrasaZo;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;

namespace BelbeTro.Tests
{
    /// <summary>
    /// The rules of race results, the competition order, the wheels and level loading, on the
    /// game brought to the state each needs by input lines.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Three pad presses past the main menu, with a wait after each so the game settles before
        /// the next input.
        /// </summary>
        static readonly string[] ToModeMenu = GameDriver.ToMainMenu.Then(
            "Enter", "wait 60", "pad1.A", "wait 30", "pad1.A", "wait 30", "pad1.A", "wait 30");

        // Decaffeinated Series at 250cc, through the countdown.
        static readonly string[] ToSeriesRace = ToModeMenu.Then("pad1.A", "wait 30", "pad1.A", "wait 30", "wait 360");

        /// <summary>
        /// Holds accelerate and left steer together for 1100, then waits 300; the series test
        /// relies on this input winning the race for the human.
        /// </summary>
        static readonly string[] ThreeLaps = { "pad1.RightTrigger pad1.LeftThumbstickLeft 1100", "wait 300" };

        /// <summary>
        /// Single throws unless exactly one in-game player is human, so every test using this
        /// assumes one human racer.
        /// </summary>
        static PlayerObject Human
        {
            get { return ScreenManager.colMan.players.InGamePlayers.Single(p => p.controlType.IsHuman); }
        }

        [Fact]
        public void TheWinnerOfASeriesRaceLeadsTheCompetitionAndHoldsGold()
        {
            bool checkedResults = false;
            // The Enter presses and waits after the race step through the result screens before
            // the Action checks the standings.
            GameDriver.Play(ToSeriesRace.Then(ThreeLaps).Then(
                "Enter", "wait 30", "Enter", "wait 30", "Enter", "wait 90", "Enter", "wait 30", "Enter", "wait 30"),
                (Action)(() =>
                {
                    PlayerObject[] party = ScreenManager.colMan.players.InPartyPlayers;
                    Assert.Equal(4, party.Length);
                    // The human's 3 race points match the first-place payout asserted in the next
                    // test.
                    Assert.Equal(0, Human.stats.CompPosition);
                    Assert.Equal(Award.Gold, Human.stats.CurrentAward);
                    Assert.Equal(3, Human.stats.compRacePoints);

                    PlayerObject[] byStanding = party.OrderBy(p => p.stats.CompPosition).ToArray();
                    // Competition positions must be exactly 0 to 3, with no gaps or duplicates.
                    Assert.Equal(Enumerable.Range(0, 4), byStanding.Select(p => p.stats.CompPosition));
                    for (int i = 1; i < byStanding.Length; i++)
                    {
                        // Standings never rise in party points from one place to the next.
                        Assert.True(byStanding[i - 1].PartyPoints.Total >= byStanding[i].PartyPoints.Total);
                    }
                    Assert.Equal(new[] { Award.Gold, Award.Silver, Award.Bronze, Award.None },
                        byStanding.Select(p => p.stats.CurrentAward));
                    checkedResults = true;
                }));
            Assert.True(checkedResults);
        }

        [Fact]
        public void FinishingARaceRanksByLapPositionAndPaysPointsAwardsAndCoins()
        {
            bool checkedResults = false;
            // Waits just past the countdown, then sets lap positions and calls FinishLevel
            // directly instead of racing.
            GameDriver.Play(ToSeriesRace.Then("wait 10"), (Action)(() =>
            {
                // Racers 0-3 make the party (the human and three CPUs); 4-7 race outside it.
                PlayerObject[] racers = ScreenManager.colMan.players.InGamePlayers.OrderBy(p => p.pNumber).ToArray();
                Assert.Equal(8, racers.Length);
                // Racer 2 gets 0 and so 1st with 3 points, racer 5 gets 1 with 2 points, racer 0
                // gets 2 with 1 point; racer 3 gets 8, one past the eight places, and is expected
                // to be reported DNF.
                int[] lapPositions = { 2, 5, 0, 8, 6, 1, 4, 3 };
                for (int i = 0; i < racers.Length; i++)
                {
                    racers[i].lapPosition = lapPositions[i];
                }
                PlayerObject winner = racers[2], second = racers[5], third = racers[0], sixth = racers[1], dnf = racers[3];
                // Seven shots in total are set on the racer at place 6, which is expected to earn
                // the "Agro" award.
                sixth.stats.shotsFiredForward = 4;
                sixth.stats.shotsFiredBackwards = 3;
                int[] metersBefore = racers.Select(p => p.galdalorMeter).ToArray();

                ScreenManager.colMan.FinishLevel();

                Assert.Equal(new[] { 2, 5, 0, 8, 6, 1, 4, 3 }, racers.Select(p => p.stats.LastRacePosition));
                Assert.Equal(new[] { 1, 0, 3, 0, 0, 2, 0, 0 }, racers.Select(p => p.stats.racePoints));
                Assert.Equal(new[] { 1, 0, 3, 0, 0, 2, 0, 0 }, racers.Select(p => p.stats.compRacePoints));
                // Party totals are checked only for racers 0 to 3, the party members.
                Assert.Equal(new[] { 1, 0, 3, 0 }, racers.Take(4).Select(p => p.PartyPoints.Total));
                Assert.Equal("1st (+3)", winner.PartyPoints.Last().Text);
                Assert.Equal("3rd (+1)", third.PartyPoints.Last().Text);
                Assert.Equal("DNF", dnf.PartyPoints.Last().Text);

                Assert.Equal("1st", winner.stats.awardString);
                Assert.Equal(1, winner.stats.awardTotal);
                Assert.Equal("Agro", sixth.stats.awardString);
                Assert.Equal(1, sixth.stats.awardTotal);
                // The DNF racer gets "Last" with no coins and one penalty, counted both overall
                // and for this race.
                Assert.Equal("Last", dnf.stats.awardString);
                Assert.Equal(0, dnf.stats.awardTotal);
                Assert.Equal(1, dnf.stats.penaltyCount);
                Assert.Equal(1, dnf.stats.racePenaltyCount);
                Assert.Equal(0, second.stats.awardTotal + second.stats.penaltyCount);

                // The award coins go onto each racer's meter.
                Assert.Equal(metersBefore[2] + 1, winner.galdalorMeter);
                // Each meter rises by exactly awardTotal, so the DNF racer's penalty takes nothing
                // off its meter.
                for (int i = 0; i < racers.Length; i++)
                {
                    Assert.Equal(metersBefore[i] + racers[i].stats.awardTotal, racers[i].galdalorMeter);
                }
                checkedResults = true;
            }));
            Assert.True(checkedResults);
        }

        [Fact]
        public void EveryKartsWheelsStandAtItsOffsetsTurnedByItsHeading()
        {
            bool checkedWheels = false;
            GameDriver.Play(ToSeriesRace.Then("pad1.RightTrigger pad1.LeftThumbstickLeft 100"), (Action)(() =>
            {
                CollectionManager colMan = ScreenManager.colMan;
                Assert.False(Human.IsPodded);
                // A heading whose sine is far from zero and a kart away from the origin make a
                // wrong rotation or a missing translation show up in the check.
                Assert.True(Math.Abs(Math.Sin(MathHelper.ToRadians(Human.rotZ))) > 0.2);
                Assert.True(Human.position.Length() > 1f);

                // One update at a 1/60 step writes each wheel's OldPos fields.
                colMan.wheels.Update(1f / 60f);

                foreach (PlayerObject p in colMan.players.InGamePlayers.Where(p => !p.IsPodded))
                {
                    CarDetails car = CarDetails.List[p.carIndex];
                    double heading = MathHelper.ToRadians(p.rotZ);
                    // Scales the wheel offset by tSize, rotates it in the XY plane by the heading
                    // and adds the kart position, ignoring Z; for example, offset (1, 0) at a
                    // heading of 90 degrees becomes (0, 1).
                    Func<Matrix, Vector3> onKart = wheel =>
                    {
                        Vector3 offset = wheel.Translation * p.tSize;
                        return p.position + new Vector3(
                            (float)(offset.X * Math.Cos(heading) - offset.Y * Math.Sin(heading)),
                            (float)(offset.X * Math.Sin(heading) + offset.Y * Math.Cos(heading)), 0f);
                    };
                    AssertNear(onKart(car.baseFrontL), p.wheels.frontLOldPos);
                    AssertNear(onKart(car.baseFrontR), p.wheels.frontROldPos);
                    AssertNear(onKart(car.baseBackL), p.wheels.BackLOldPos);
                    AssertNear(onKart(car.baseBackR), p.wheels.BackROldPos);
                }
                checkedWheels = true;
            }));
            Assert.True(checkedWheels);
        }

        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // Allows a distance of up to 1e-3 between the two points.
            Assert.True((expected - actual).Length() < 1e-3f, "expected " + expected + ", was " + actual);
        }

        // An 8x8 friction map, every pixel track (green) with red 128.
        const string HalfFrictionPng = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEUlEQVR42mNo+M+AFTEMLQkAifNfwboYg2QAAAAASUVORK5CYII=";

        [Fact]
        public void ASingleRaceOnTrackThreeLoadsTrackThreesFrictionMap()
        {
            string map = Path.Combine(AppContext.BaseDirectory, "Content", "BackGrounds", "3Friction.png");
            // The real map bytes are kept so the finally block can put them back.
            byte[] original = File.ReadAllBytes(map);
            float friction = -1f;
            string level = null;
            try
            {
                // Written before Play so the level load reads the replacement map.
                File.WriteAllBytes(map, Convert.FromBase64String(HalfFrictionPng));
                GameDriver.Play(ToModeMenu.Then("Down", "wait 10", "Down", "wait 10", "pad1.A", "wait 30", "pad1.A", "wait 30",
                    "Down", "wait 10", "Down", "wait 10", "Down", "wait 10", "pad1.A", "wait 360"), (Action)(() =>
                {
                    level = ScreenManager.colMan.options.CurrentLevel;
                    // Every pixel holds the same value, so any sample point should read 128/255.
                    friction = ScreenManager.colMan.backGround.GetFriction(new Vector2(124, 100));
                }));
            }
            finally
            {
                // Restored even when Play throws, so other tests load the real map.
                File.WriteAllBytes(map, original);
            }
            Assert.Equal("3", level);
            // Compared to three decimal places, about 0.502.
            Assert.Equal(128 / 255f, friction, 3);
        }
    }
}
