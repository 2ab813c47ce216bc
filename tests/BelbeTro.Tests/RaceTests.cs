/*
 * Plays whole races through GameDriver.Play, whose arguments are script lines run in order: key
 * and pad names such as pad1.A, waits and holds with a count, and Action callbacks that read game
 * state at that moment into locals for the asserts after the run. Play returns the text output,
 * which is searched for image names and screen text. ToRace adds the menu steps from the main menu
 * to a race's countdown on a chosen track. Players, Human and Cpus read the karts from the static
 * ScreenManager.colMan, and track positions are measured from the centre (100, 100).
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
    public class RaceTests
    {
        /// <summary>Main menu -> Play -> join, character, car -> Single Race -> the class the menu starts on (500cc) -> the track (Down moves down the list) -> the countdown.</summary>
        static object[] ToRace(int track)
        {
            // A new list copies the main-menu script, so adding to it leaves GameDriver.ToMainMenu
            // unchanged.
            List<object> lines = new List<object>(GameDriver.ToMainMenu);
            lines.AddRange(new object[] { "Enter", "wait 60", "pad1.A", "wait 30", "pad1.A", "wait 30", "pad1.A", "wait 30",
                "Down", "wait 30", "Down", "wait 30", "pad1.A", "wait 30", "pad1.A", "wait 30" });
            // Each extra Down moves one entry down the track list, so track 0 is the first and 1
            // the second.
            for (int i = 0; i < track; i++)
            {
                lines.AddRange(new object[] { "Down", "wait 30" });
            }
            lines.Add("pad1.A");
            // Six waits of 60 cover the countdown before control begins.
            lines.AddRange(Repeat(6, "wait 60"));
            return lines.ToArray();
        }


        static object[] Repeat(int times, params object[] lines)
        {
            // Repeats the whole sequence, not each line: Repeat(2, a, b) gives a, b, a, b.
            return Enumerable.Repeat(lines, times).SelectMany(l => l).ToArray();
        }

        static PlayerObject[] Players
        {
            // Sorted by pNumber so the order is the same each time it is read.
            get { return ScreenManager.colMan.players.InGamePlayers.OrderBy(p => p.pNumber).ToArray(); }
        }

        static PlayerObject Human
        {
            get { return Players.First(p => p.controlType.IsHuman); }
        }

        static PlayerObject[] Cpus
        {
            get { return Players.Where(p => !p.controlType.IsHuman).ToArray(); }
        }

        static float AngleFromCentre(PlayerObject p)
        {
            // Degrees around the track centre (100, 100), from -180 to 180, with 0 along +X.
            return MathHelper.ToDegrees((float)Math.Atan2(p.position.Y - 100f, p.position.X - 100f));
        }

        static object Field(object owner, string name)
        {
            // Reads a non-public instance field by reflection; a wrong name makes GetField return
            // null and the call throw NullReferenceException.
            return owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Throttle with the stick full left; the race tests drive laps with it.
        /// </summary>
        const string FullLock = "pad1.RightTrigger pad1.LeftThumbstickLeft";

        [Fact]
        public void ASingleRaceRunsToItsEndThenTheResultsThePodiumAndTheMainMenu()
        {
            List<PlayerObject> finished = new List<PlayerObject>();
            // Appends karts that have finished since the last call, ordered by lapPosition, so the
            // list builds up in finishing order as sampled once per chunk.
            Action noteFinishers = () => finished.AddRange(Players.Where(p => p.state == GameState.Finished && !finished.Contains(p)).OrderBy(p => p.lapPosition));
            PlayerObject[] results = null;
            int[] awardVelocities = null;
            PlayerObject[] onPodium = null;

            // Twenty chunks of full lock, each followed by noteFinishers; then a wait for the
            // results, where positions are read; A to the podium, where the award state is read; A
            // again back to the main menu.
            string output = GameDriver.Play(ToRace(0), Repeat(20, FullLock + " 60", noteFinishers),
                new object[] { "wait 300", (Action)(() => results = Players.OrderBy(p => p.stats.LastRacePosition).ToArray()),
                    "pad1.A", "wait 120", (Action)(() =>
                    {
                        object podium = GameDriver.Game.Components.OfType<ScreenManager>().First().GetScreens().First(s => s.GetType().Name == "RaceCompleteScreen");
                        awardVelocities = (int[])Field(Field(podium, "Awards"), "Vel");
                        onPodium = ScreenManager.colMan.galdalors.Select(g => g.player).ToArray();
                    }),
                    "pad1.A", "wait 60" });

            Assert.Contains("[Content/Img/Start3]", output);
            Assert.Contains("[Content/Img/Start1]", output);
            Assert.Contains("Final lap", output);
            Assert.Contains(Human, finished);
            Assert.True(finished.Count > 1);
            // Position i scores 3 - i for the first three places and 0 after: first 3, second 2,
            // third 1. After a single race the party total equals those race points.
            for (int i = 0; i < results.Length; i++)
            {
                PlayerObject p = results[i];
                Assert.Equal(i, p.stats.LastRacePosition);
                Assert.Equal(i < 3 ? 3 - i : 0, p.stats.racePoints);
                Assert.Equal(p.stats.racePoints, p.PartyPoints.Total);
                if (i < finished.Count)
                {
                    Assert.Same(finished[i], p);
                }
                else
                {
                    // Karts that did not finish are ranked by progress at eight markers a lap: lap
                    // 2 with 3 markers scores 19 and may not trail lap 2 with 1 marker at 17.
                    Assert.True(results[i - 1].lapCount * 8 + results[i - 1].lapMarkerCount >= p.lapCount * 8 + p.lapMarkerCount);
                }
            }
            Assert.Contains("1st", results[0].stats.awardString);
            // The eighth and last kart gets the Last award and one penalty.
            Assert.Contains("Last", results[7].stats.awardString);
            Assert.Equal(1, results[7].stats.penaltyCount);
            Assert.Contains("Position", output);
            Assert.Contains("(+3)", output);

            // Badge i belongs to podium place 2 - {0, 2, 1}[i]; a human's badge has dropped into place (Vel -1).
            int[] places = { 2, 0, 1 };
            for (int i = 0; i < 3; i++)
            {
                // Only human karts' badges are checked for having landed; at least one landed
                // badge is required overall.
                if (onPodium[places[i]].controlType.IsHuman)
                {
                    Assert.Equal(-1, awardVelocities[i]);
                }
            }
            Assert.Contains(-1, awardVelocities);
            // The final frame shows the main menu again.
            Assert.Contains("Play BelbeTro", GameDriver.LastFrame(output));
        }

        [Fact]
        public void CpuRacersDriveAlongTheRacingLine()
        {
            List<float> radii = new List<float>();
            // Distance of every CPU from the track centre, sampled once per chunk.
            Action measure = () => radii.AddRange(Cpus.Select(p => Vector2.Distance(new Vector2(p.position.X, p.position.Y), new Vector2(100f, 100f))));

            // Two chunks let the karts get under way before the ten measured ones.
            GameDriver.Play(ToRace(0), Repeat(2, FullLock + " 60"), Repeat(10, FullLock + " 60", measure));

            // The radii must both dip below 24 and rise above it, so CPUs move across the track
            // rather than hold one circle, while staying between 16 and 33 and never drawing a
            // penalty.
            Assert.InRange(radii.Min(), 16f, 24f);
            Assert.InRange(radii.Max(), 24f, 33f);
            Assert.All(Cpus, p => Assert.Equal(0, p.stats.penaltyCount));
            Assert.All(Cpus, p => Assert.InRange(p.lapCount, 2, 3));
        }

        [Fact]
        public void LapCountingSkipsAMarkerTakenOutOfOrder()
        {
            float angle = 0f;
            int markersBack = -1, lapsBack = -1;

            // LeftTrigger alone for 120 reverses the human kart back over marker 7, then full lock
            // drives it forward for 260.
            GameDriver.Play(ToRace(0), new object[] { "pad1.LeftTrigger 120", (Action)(() =>
                {
                    angle = AngleFromCentre(Human);
                    markersBack = Human.lapMarkerCount;
                    lapsBack = Human.lapCount;
                }), FullLock + " 260" });

            Assert.True(angle < -45f, "reversed over marker 7 at -45 degrees: " + angle);
            // Reversing over marker 7 does not undo lap 1, and the marker count stays at 0.
            Assert.Equal(0, markersBack);
            Assert.Equal(1, lapsBack);
            // Driving forward crosses marker 7 again out of order; it is not counted, so the count
            // reaches only 1 and the lap is still 1.
            Assert.Equal(1, Human.lapMarkerCount);
            Assert.Equal(1, Human.lapCount);
        }

        [Fact]
        public void AKartThatFallsOffIsRespottedAtTheNextMarkerWithAPenalty()
        {
            Vector3 respot = Vector3.Zero;
            float heading = 0f;
            int penalties = -1;

            // Throttle without steering for 300 runs the kart off the track; the state is read
            // right after the respot, then the kart drives on.
            GameDriver.Play(ToRace(0), new object[] { "pad1.RightTrigger 300", (Action)(() =>
                {
                    respot = Human.position;
                    heading = Human.rotZ;
                    penalties = Human.stats.penaltyCount;
                }), "pad1.RightTrigger 60", FullLock + " 200" });

            // The respot is at marker 1, above ground, facing 45 degrees, with one penalty; 260
            // more frames leave the kart between markers 4 and 7 of lap 1.
            Vector3 marker = ScreenManager.colMan.floors.lapMarkers[1].position;
            Assert.Equal(1, penalties);
            Assert.Equal(marker.X, respot.X, 1);
            Assert.Equal(marker.Y, respot.Y, 1);
            Assert.True(respot.Z > 0f);
            Assert.Equal(45f, heading, 1);
            Assert.InRange(Human.lapMarkerCount, 4, 7);
            Assert.Equal(1, Human.lapCount);
            Assert.Equal(1, Human.stats.penaltyCount);
        }

        [Fact]
        public void EveryItemWorksWhenFired()
        {
            List<object> lines = new List<object> { FullLock + " 60" };
            Dictionary<PlayerItemType, string> effects = new Dictionary<PlayerItemType, string>();
            int hitsBefore = 0;
            // Skips the first enum value and puts FiftyCal first; OrderBy is stable, so the rest
            // keep enum order.
            foreach (PlayerItemType type in Enum.GetValues(typeof(PlayerItemType)).Cast<PlayerItemType>().Skip(1).OrderBy(t => t != PlayerItemType.FiftyCal))
            {
                // A copy per pass for the lambdas below to capture.
                PlayerItemType t = type;
                // The item goes in the first slot as an item box puts it; the 50cal is aimed at the nearest kart.
                lines.Add((Action)(() =>
                {
                    PlayerItem item = Human.items[0];
                    item.subType = (int)t;
                    // A rechargeable item gets its full RechargeRate as charge, any other item one
                    // use.
                    item.Charge = item.Rechargable ? item.Def.RechargeRate : 1;
                    Human.currentWeapon = 0;
                    hitsBefore = Human.stats.hits;
                    if (t == PlayerItemType.FiftyCal)
                    {
                        // Aims at the nearest CPU that is not podded, leading it by one frame of
                        // its velocity. The formula has rotation 0 facing +Y: d of (0, 5) gives 0,
                        // and d of (-5, 0) gives atan2(5, 0), 90 degrees.
                        PlayerObject target = Cpus.OrderBy(p => Vector3.DistanceSquared(p.position, Human.position)).First(p => !p.IsPodded);
                        Vector2 d = target.body.position + target.body.velocity / 60f - Human.body.position;
                        Human.body.rotation = (float)Math.Atan2(-d.X, d.Y);
                        Human.body.angularVelocity = 0f;
                    }
                }));
                lines.Add("pad1.Y");
                lines.Add((Action)(() =>
                {
                    CollectionManager c = ScreenManager.colMan;
                    // The newest active bullet and expander boom from the human kart show what the
                    // item made.
                    BulletObject bullet = c.bullets.objects.Take(c.bullets.count).OfType<BulletObject>().LastOrDefault(b => b.active && b.source == Human);
                    BoomObject boom = c.booms.objects.Take(c.booms.count).OfType<BoomObject>().LastOrDefault(b => b.active && b.IsExpander && b.source == Human);
                    // Joins the bullet type, expander, boost above 2.5, the running oil count and
                    // new hits; oilCount is not reset between items, so every item after Oil
                    // reports oil1. A HeatSeeker counts as aimed when it targets the kart one
                    // place ahead.
                    effects[t] = (bullet == null ? "" : ((BulletType)bullet.subType).ToString()) + (boom == null ? "" : " expander")
                        + (Human.movement.boostCharge > 2.5f ? " boost" : "") + " oil" + Field(c.backGround, "oilCount") + " hits" + (Human.stats.hits - hitsBefore)
                        + (t == PlayerItemType.HeatSeeker && bullet != null && bullet.target == Players.First(p => p.lapPosition == Human.lapPosition - 1).pNumber ? " aimed" : "");
                }));
                // Thirty frames of driving before the next item.
                lines.Add(FullLock + " 30");
            }

            GameDriver.Play(ToRace(0), lines.ToArray());

            Assert.Equal(" boost oil0 hits0", effects[PlayerItemType.Boost]);
            Assert.Equal(" oil1 hits0", effects[PlayerItemType.Oil]);
            Assert.Equal("Rocket oil1 hits0", effects[PlayerItemType.RocketSalvo]);
            Assert.Equal("Mine oil1 hits0", effects[PlayerItemType.Mine]);
            Assert.Equal("Mine expander oil1 hits0", effects[PlayerItemType.EMD]);
            Assert.StartsWith("HeatSeeker", effects[PlayerItemType.HeatSeeker]);
            Assert.EndsWith("hits0 aimed", effects[PlayerItemType.HeatSeeker]);
            Assert.StartsWith("Flare", effects[PlayerItemType.Flare]);
            Assert.EndsWith("hits1", effects[PlayerItemType.FiftyCal]);
        }

        [Fact]
        public void OilDroppedStandingStillLandsWhereTheKartStands()
        {
            Vector3 kart = Vector3.Zero, oil = Vector3.Zero;
            // Loads Oil into slot 0, presses Y, then reads the kart position and the first oil
            // matrix.
            GameDriver.Play(ToRace(0), (Action)(() =>
            {
                Human.items[0].subType = (int)PlayerItemType.Oil;
                Human.currentWeapon = 0;
            }), "pad1.Y", (Action)(() =>
            {
                kart = Human.position;
                oil = ((Matrix[])Field(ScreenManager.colMan.backGround, "oilList"))[0].Translation;
            }));

            // Using the item empties the slot to 0, and the oil lies within 0.01 of the kart.
            Assert.Equal(0, Human.items[0].subType);
            Assert.InRange(Vector3.DistanceSquared(kart, oil), 0f, 0.0001f);
        }

        [Fact]
        public void OnTheSecondTrackItemBoxesPitsJumpAndBoostPadsWorkAndPauseEndsTheRace()
        {
            int damageBefore = -1, damageAfterPits = -1;
            int itemsAfterBox = 0;
            float highest = 0f, boost = 0f;
            Action watch = () =>
            {
                highest = Math.Max(highest, Human.position.Z);
                boost = Math.Max(boost, Human.movement.boostCharge);
            };

            // One DoDamage first gives a hit count of 1; 155 frames of full lock then take the
            // kart through an item box and the pits, which clear the damage. Throttle alone, then
            // full lock, sampled every 5 and 10 frames, cover the jump and the boost pad; Pause
            // ends it.
            string output = GameDriver.Play(ToRace(1), new object[]
                {
                    (Action)(() => { Human.movement.carDet.DoDamage(); damageBefore = Human.movement.carDet.hitCount; }),
                    FullLock + " 60", FullLock + " 40", FullLock + " 55", (Action)(() =>
                    {
                        itemsAfterBox = Human.items.Count(i => i.subType != 0);
                        damageAfterPits = Human.movement.carDet.hitCount;
                    })
                }, Repeat(10, "pad1.RightTrigger 5", watch), Repeat(10, FullLock + " 10", watch),
                new object[] { "Pause", "wait 60" });

            Assert.Equal(1, damageBefore);
            Assert.Equal(1, itemsAfterBox);
            Assert.Equal(0, damageAfterPits);
            Assert.True(highest > 1f, "jumped to " + highest);
            // The boost pad sets boost charge to 2, checked to one decimal place.
            Assert.Equal(2f, boost, 1);
            Assert.Contains("Position", GameDriver.LastFrame(output));
            // Pausing here puts the game in PostRace with the Position table on screen.
            Assert.Equal(GameState.PostRace, ScreenManager.colMan.options.State);
        }
    }
}
