/*
 * Plays each game mode from the main menu with pad and key input lines, then checks the printed
 * frames and the state left in ScreenManager.colMan. The shared input sequences build on one
 * another: OnePlayer and TwoPlayers seat players, PartyOfTwo starts a party for two humans, and
 * DriveRace and EndRace finish a race and step through its result screens. Actions placed between
 * input lines check state in the middle of a run. The last tests instead play only up to a point
 * and then call game methods directly, some through reflection, to test a rule without playing it
 * out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelbeTro;
using DrasaZo;
using GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace BelbeTro.Tests
{
    /// <summary>
    /// Every mode reached from the main menu with the pads, and the rules the modes rest on.
    /// A race is ended at once with the Pause key (a developer key of the game) where only the
    /// next screen matters.
    /// </summary>
    public class ModeTests
    {
        /// <summary>
        /// Enter opens play from the main menu, and pad1.A three times seats the player, then
        /// passes the character and car choices.
        /// </summary>
        static readonly string[] OnePlayer = GameDriver.ToMainMenu.Then(
            "Enter", "wait 60", "pad1.A", "wait 30", "pad1.A", "wait 30", "pad1.A", "wait 30");

        /// <summary>
        /// Both pads press A on the same line, so the two seats move through the screens together.
        /// </summary>
        static readonly string[] TwoPlayers = GameDriver.ToMainMenu.Then(
            "Enter", "wait 60", "pad1.A pad2.A", "wait 30", "pad1.A pad2.A", "wait 30", "pad1.A pad2.A", "wait 30");

        /// <summary>
        /// Starts a party for the two seated humans; the round tests below pick each round from the
        /// screen this leaves.
        /// </summary>
        static readonly string[] PartyOfTwo = TwoPlayers.Then("Down", "wait 5", "Down", "wait 5", "Enter", "wait 30", "Enter", "wait 90");

        /// <summary>
        /// Holds the right trigger with the stick to the left for 1100 frames to drive the race,
        /// then passes the three result screens with Enter.
        /// </summary>
        static readonly string[] DriveRace = { "pad1.RightTrigger pad1.LeftThumbstickLeft 1100", "wait 300", "Enter", "wait 60", "Enter", "wait 60", "Enter", "wait 60" };

        static readonly string[] EndRace = { "Pause", "wait 300", "Enter", "wait 60", "Enter", "wait 60", "Enter", "wait 60" };

        /// <summary>
        /// Read anew on each use, so after a run it gives the collection manager that run left in
        /// the static field.
        /// </summary>
        static CollectionManager colMan => ScreenManager.colMan;

        /// <summary>The human on pad i + 1.</summary>
        static PlayerObject Human(int i) => colMan.players.InPartyHumanPlayers.Single(p => (int)p.inputIndex == i);

        /// <summary>The round just played gave 3, 2 and 1 points to the first three.</summary>
        static void PointsGoByPosition()
        {
            // Positions count from 0: first place gets 3 points, second 2, third 1, and anything
            // lower Math.Max(0, 3 - 5) = 0 for position 5.
            Assert.All(colMan.players.InPartyPlayers, p => Assert.Equal(Math.Max(0, 3 - p.stats.LastRacePosition), p.PartyPoints.Last().Points));
        }

        [Fact]
        public void SeatsJoinChooseLeaveAndTheRestRaceAsCpu()
        {
            string output = GameDriver.Play(GameDriver.ToMainMenu.Then(
                "Enter", "wait 60", "pad1.A pad2.A pad3.A", "wait 30",
                "pad1.LeftThumbstickRight 5", "wait 5", "pad3.B", "wait 5",
                "pad1.A pad2.A", "wait 30", "pad2.LeftThumbstickRight 5", "wait 5", "pad1.A pad2.A", "wait 30"),
                (Action)(() =>
                {
                    // Pad 3 left with B, so two humans remain, each with a view port of their own.
                    Assert.Equal(2, colMan.players.InPartyHumanPlayers.Length);
                    Assert.Equal(new[] { 3, 1, 1 }, new[] { Human(0).headIndex, Human(1).headIndex, Human(1).carIndex });
                    Assert.Equal(2, colMan.viewPorts.Length);
                }),
                "Enter", "wait 30", "Enter", "wait 400");

            Assert.Contains("Select Character", output);
            Assert.Contains("Select Car", output);
            Assert.Contains("Truckasauras", output);
            Assert.Contains("Party Rounds: 5", output);
            // The race fills up to eight karts: the two humans and six under Ghost control.
            Assert.Equal(8, colMan.players.InGamePlayers.Length);
            Assert.Equal(6, colMan.players.InGamePlayers.Count(p => p.controlType == ControlType.Ghost));
            Assert.Contains("Lap 1/3", GameDriver.LastFrame(output));
        }

        [Fact]
        public void DecaffeinatedSeriesRunsFiveRacesAndSavesTheLoneHumansTrophy()
        {
            // The folder must exist: the local application data folder is taken only when it does.
            Directory.CreateDirectory(GameDriver.SaveFolder);
            // Any old save is deleted first, so its presence at the end shows that this run wrote
            // it.
            string save = Path.Combine(GameDriver.SaveFolder, "BelbeTro", "savegame.sav");
            if (File.Exists(save))
                File.Delete(save);

            // CurrentLevel names the race in play: 0 for the first, still 1 once the second has
            // been driven, and 4 before the fifth; each Enter with wait 400 starts the next race.
            string output = GameDriver.Play(OnePlayer.Then("Enter", "wait 30", "Up", "wait 5", "Enter", "wait 400"),
                (Action)(() => Assert.Equal("0", colMan.options.CurrentLevel)),
                DriveRace, "Enter", "wait 400", DriveRace,
                (Action)(() =>
                {
                    Assert.Equal("1", colMan.options.CurrentLevel);
                    // After two races each racer holds one PartyPoints entry per race.
                    Assert.All(colMan.players.InPartyPlayers, p => Assert.Equal(2, p.PartyPoints.Count));
                    PointsGoByPosition();
                }),
                "Enter", "wait 400", DriveRace, "Enter", "wait 400", DriveRace, "Enter", "wait 400",
                (Action)(() => Assert.Equal("4", colMan.options.CurrentLevel)),
                DriveRace, "Enter", "wait 60");

            Assert.Contains("Comp Complete", output);
            Assert.Contains("Party Results", output);
            Assert.Contains("Party Complete", output);
            Assert.Contains("Main Menu", GameDriver.LastFrame(output));
            // Winning the series alone leaves class cc250 and a gold award in the first slot, and
            // the save is written.
            Assert.Equal(CCClass.cc250, colMan.options.Class);
            Assert.Equal(Award.Gold, colMan.options.Awards[0, 0]);
            Assert.True(File.Exists(save));
        }

        [Fact]
        public void TheMongrelCupStaysLockedInTheTrialAndOpensInAPaidGame()
        {
            // One Down on the cup list picks The Mongrel Cup.
            string[] pickMongrel = OnePlayer.Then("Down", "wait 5", "Enter", "wait 30", "Enter", "wait 400");
            string output = GameDriver.Play(pickMongrel);

            // In trial the cup shows a lock image instead of starting.
            Assert.Contains("[Content/Img/TrialLock]", GameDriver.LastFrame(output));
            Assert.Contains("The Mongrel Cup", GameDriver.LastFrame(output));

            FieldInfo trial = typeof(Guide).GetField("isTrialMode", BindingFlags.NonPublic | BindingFlags.Static);
            // With the static trial flag cleared the same input starts the cup; the flag is set
            // back in finally for the other tests.
            trial.SetValue(null, false);
            try
            {
                output = GameDriver.Play(pickMongrel);
            }
            finally
            {
                trial.SetValue(null, true);
            }
            // The cup runs the Flower series and starts on level 5.
            Assert.Equal(GameSeries.Flower, colMan.options.Series);
            Assert.Equal("5", colMan.options.CurrentLevel);
            Assert.Contains("Lap 1/3", GameDriver.LastFrame(output));
        }

        [Fact]
        public void ASingleRaceOnAChosenTrackEndsAtTheMainMenu()
        {
            // Two Downs pick the single race, and Down on the track list picks level 1, whose name
            // Boggy Marsh is printed.
            string output = GameDriver.Play(OnePlayer.Then("Down", "wait 5", "Down", "wait 5", "Enter", "wait 30", "Enter", "wait 30", "Down", "wait 5", "Enter", "wait 400"),
                (Action)(() => Assert.Equal(new[] { "1", "Single" }, new[] { colMan.options.CurrentLevel, colMan.options.Series.ToString() })),
                "Pause", "wait 300", "Enter", "wait 60", "Enter", "wait 60");

            Assert.Contains("Boggy Marsh", output);
            Assert.Contains("Main Menu", GameDriver.LastFrame(output));
        }

        [Fact]
        public void TheShopSellsWhatTheCoinsPayForAndRefundsOnAChange()
        {
            // Items: Shop; Decaffeinated Series at 500cc. The human starts with 2 coins and a Rocket (2).
            PlayerObject cpu = null;
            int[] scores = null;
            // Starting from the two coins noted above, stick up fills slot 0 with subtype 4 and
            // leaves galdalorMeter at 1; Right then up spends the last coin on slot 1; two more
            // ups change that slot to subtype 3 and bring the meter back to 1.
            string output = GameDriver.Play(OnePlayer.Then("Down", "wait 5", "Down", "wait 5", "Down", "wait 5", "Enter", "wait 5",
                "Up", "wait 5", "Up", "wait 5", "Up", "wait 5", "Enter", "wait 30", "Enter", "wait 200"),
                (Action)(() => Assert.True(Human(0).inShop)),
                "pad1.LeftThumbstickUp", "wait 5",
                (Action)(() => Assert.Equal(new[] { 1, 4 }, new[] { Human(0).galdalorMeter, Human(0).items[0].subType })),
                "pad1.LeftThumbstickRight", "wait 5", "pad1.LeftThumbstickUp", "wait 5",
                (Action)(() => Assert.Equal(0, Human(0).galdalorMeter)),
                "pad1.LeftThumbstickUp", "wait 5", "pad1.LeftThumbstickUp", "wait 5",
                (Action)(() => Assert.Equal(new[] { 1, 3 }, new[] { Human(0).galdalorMeter, Human(0).items[1].subType })),
                "pad1.A", "wait 300", (Action)(() =>
                {
                    // A coin dropped on a CPU racer is its pick-up: its 10 points go to that racer.
                    cpu = colMan.players.InGamePlayers.First(p => !p.controlType.IsHuman);
                    scores = new[] { Human(0).score, cpu.score };
                    // The coin is placed at the CPU kart's own position and height, and the ten
                    // frames after it let the pick-up happen.
                    colMan.collectibles.New(cpu.body.position.X, cpu.body.position.Y, cpu.z, CollectibleType.coin, false);
                }),
                "wait 10");

            Assert.Contains("Items:       Shop", output);
            Assert.Contains("[Content/img/ShopTitle]", output);
            Assert.Contains("Clear out the tail gaiters.", output);
            Assert.False(Human(0).inShop);
            Assert.Equal(new[] { 4, 0 }, Human(0).items.Select(i => i.subType));
            Assert.Equal(1, Human(0).galdalorMeter);
            // Only the CPU's score rises, by the coin's 10 points.
            Assert.Equal(new[] { scores[0], scores[1] + 10 }, new[] { Human(0).score, cpu.score });
        }

        [Fact]
        public void PauseResumesAndQuitsToTheMainMenuAfterTheConfirmBox()
        {
            // Reads the Music category volume from the audio engine's private categoryVolumes
            // table through reflection; Escape in the countdown leaves it at 0, and resuming with
            // Enter brings it back to MusicVolume.
            Func<float> music = () => ((Dictionary<string, float>)typeof(Microsoft.Xna.Framework.Audio.AudioEngine)
                .GetField("categoryVolumes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(colMan.audioManager.audioEngine))["Music"];
            // Paused in the countdown and resumed: the music comes back as well.
            string output = GameDriver.Play(OnePlayer.Then("Enter", "wait 30", "Enter", "wait 60", "Escape", "wait 30"),
                (Action)(() => Assert.Equal(new[] { GameState.PreRace.ToString(), "0" }, new[] { colMan.options.State.ToString(), music().ToString() })),
                "Enter", "wait 30",
                (Action)(() => Assert.Equal(colMan.options.MusicVolume, music())),
                "wait 400", "Escape", "wait 30",
                (Action)(() => Assert.Equal(GameState.Race, colMan.options.State)),
                "Enter", "wait 30", "pad1.Start", "wait 30", "Up", "wait 5", "Enter", "wait 30", "Enter", "wait 200");

            // The second pause, from pad1.Start, uses Up and Enter to reach quitting, and the
            // confirm box needs one more Enter before the main menu.
            Assert.Contains("Resume Game", output);
            Assert.Contains("Are you sure you want to quit this race?", output);
            Assert.Contains("Main Menu", GameDriver.LastFrame(output));
        }

        [Fact]
        public void APartyOfTwoPlaysARaceRoundThenABattleRoundWithItemBoxesAndControlPassesOn()
        {
            int[] before = null;
            // Human(0) holds control for the race round; after EndRace it passes to Human(1), who
            // picks the battle with DPadDown.
            string output = GameDriver.Play(PartyOfTwo.Then("Enter", "wait 30", "Enter", "wait 30", "Enter", "wait 400"),
                (Action)(() => Assert.Equal(Human(0), colMan.options.PlayerWithControl)),
                EndRace,
                (Action)(() =>
                {
                    PointsGoByPosition();
                    Assert.Equal(Human(1), colMan.options.PlayerWithControl);
                }),
                "pad1.A", "wait 30", "pad2.A", "wait 30", "pad2.DPadDown", "wait 5", "pad2.A", "wait 30", "pad2.A", "wait 400",
                (Action)(() =>
                {
                    Assert.Equal(GameType.Battle, colMan.options.GameType);
                    // Totals are taken when the battle starts, so the final asserts see only the
                    // battle's points.
                    before = new[] { Human(0).PartyPoints.Total, Human(1).PartyPoints.Total };
                }),
                // Items: Pick-up. Round the arena's circle pad 1 drives over an item box and gets a battle weapon, then fires it.
                "pad1.RightTrigger pad1.LeftThumbstickLeft 120",
                (Action)(() => Assert.InRange(Human(0).items[Human(0).currentWeapon].subType, 3, 8)),
                "pad1.Y",
                (Action)(() => Assert.All(Human(0).items, i => Assert.Equal(0, i.subType))),
                "pad1.RightTrigger 600", "wait 300");

            Assert.Contains("Party Results", output);
            Assert.Equal("B0", colMan.options.CurrentLevel);
            // The battle runs with the two humans alone, with no CPU karts.
            Assert.Equal(2, colMan.players.InGamePlayers.Length);
            // Human(1) gains 3 and Human(0) 2, the points for first and second place.
            Assert.Equal(new[] { before[0] + 2, before[1] + 3 }, new[] { Human(0).PartyPoints.Total, Human(1).PartyPoints.Total });
            Assert.Contains("Journeyman", GameDriver.LastFrame(output));
        }

        [Fact]
        public void AKartThatDoesNotFinishScoresNothingEvenAmongTheFirstThree()
        {
            // Set inside the action, so the final assert fails if the game never read far enough
            // to run it.
            bool checkedResults = false;
            // CPU Oponents: Off, then a party race round: the two humans race alone.
            string[] humansOnly = TwoPlayers.Then("Down", "wait 5", "Down", "wait 5", "Down", "wait 5", "Down", "wait 5", "Enter", "wait 5",
                "Up", "wait 5", "Up", "wait 5", "Enter", "wait 30", "Enter", "wait 90");
            GameDriver.Play(humansOnly.Then("Enter", "wait 30", "Enter", "wait 30", "Enter", "wait 400"), (Action)(() =>
            {
                Assert.Equal(2, colMan.players.InGamePlayers.Length);
                Human(0).lapPosition = 0;
                // With Human(1) at lapPosition 8 and Human(0) at 0, FinishLevel scores Human(1) as
                // not finished.
                Human(1).lapPosition = 8;
                int before = Human(1).stats.compRacePoints;

                colMan.FinishLevel();

                // Second place of two would earn 2 points by position, but the DNF scores 0 and
                // adds nothing to compRacePoints.
                Assert.Equal(new[] { 3, 0 }, new[] { Human(0).stats.racePoints, Human(1).stats.racePoints });
                Assert.Equal(before, Human(1).stats.compRacePoints);
                Assert.Equal("DNF", Human(1).PartyPoints.Last().Text);
                Assert.Equal(0, Human(1).PartyPoints.Last().Points);
                checkedResults = true;
            }));
            Assert.True(checkedResults);
        }

        [Fact]
        public void ADragRoundRunsOnD0AndRevvingInTheCountdownGivesALaunchBoost()
        {
            // Two Downs pick the drag round; 80 frames of trigger while still in PreRace raise
            // EngineRevs above 50, and 20 more carry the hold across the start.
            string output = GameDriver.Play(PartyOfTwo.Then("Enter", "wait 30", "Down", "wait 5", "Down", "wait 5", "Enter", "wait 150", "wait 60", "pad1.RightTrigger 80"),
                (Action)(() =>
                {
                    Assert.Equal(GameState.PreRace, colMan.options.State);
                    Assert.True(Human(0).EngineRevs > 50f);
                }),
                "pad1.RightTrigger 20",
                (Action)(() =>
                {
                    Assert.Equal(GameState.Race, colMan.options.State);
                    // Revving through the start leaves boostCharge above 1.
                    Assert.True(Human(0).movement.boostCharge > 1f);
                }),
                "pad1.RightTrigger pad1.LeftThumbstickLeft pad2.RightTrigger pad2.LeftThumbstickLeft 500", "wait 300");

            Assert.Equal("D0", colMan.options.CurrentLevel);
            Assert.All(colMan.players.InPartyHumanPlayers, p => Assert.Equal(GameState.PostRace, p.state));
            Assert.Contains("Position", GameDriver.LastFrame(output));
        }

        [Fact]
        public void AnInsurmountableLeadBeforeTheLastRoundBringsWinnerTakesItAllThenThePartyFinish()
        {
            // Picks a drag round, drives only pad 1 for 420 frames, ends it with Pause and passes
            // three result screens.
            string[] dragRound = { "Enter", "wait 30", "Down", "wait 5", "Down", "wait 5", "Enter", "wait 150",
                "pad1.RightTrigger pad1.LeftThumbstickLeft 420", "Pause", "wait 300", "Enter", "wait 60", "Enter", "wait 60", "Enter", "wait 60" };
            // The fifth round is split into its first two lines, the WinnerTakesItAll check, and
            // then 13 of its 17 lines, which leaves off the final Enter and wait so the run ends
            // on the party finish.
            string output = GameDriver.Play(PartyOfTwo, dragRound, dragRound, dragRound, dragRound,
                (Action)(() =>
                {
                    Assert.Equal(5, colMan.options.PartyRoundCount);
                    // Each round moves the lead by at most 3 points, 3 against 0, so after four
                    // rounds it lies between 3 and 12.
                    Assert.InRange(Human(0).PartyPoints.Total - Human(1).PartyPoints.Total, 3, 12);
                }),
                "Enter", "wait 90", dragRound.Take(2).ToArray(),
                (Action)(() => Assert.True(colMan.options.WinnerTakesItAll)),
                dragRound.Skip(2).Take(dragRound.Length - 4).ToArray());

            Assert.Contains("[Content/Img/WTA0]", output);
            Assert.Contains("Party Complete", output);
            Assert.Contains("Main Menu", GameDriver.LastFrame(output));
        }
    

        [Fact]
        public void ControlPassesToTheNextHumanAndAWinnerTakesItAllNeedsALeadOfMoreThanTwo()
        {
            GameDriver.Play(PartyOfTwo);
            Assembly game = typeof(ScreenManager).Assembly;
            // Both methods are non-public, so they are found by name in the game's assembly and
            // invoked through reflection.
            MethodInfo passOn = game.GetType("GameStateManagement.RaceCompleteScreen").GetMethod("PassOnPlayerControl", BindingFlags.NonPublic | BindingFlags.Static);
            Type partyScreenType = game.GetType("GameStateManagement.PartyScreen");
            MethodInfo insurmountable = partyScreenType.GetMethod("FristPlayerHasInsurmountableLeed", BindingFlags.NonPublic | BindingFlags.Instance);
            object partyScreen = Activator.CreateInstance(partyScreenType);

            // With two humans, passing control twice comes back to Human(0).
            passOn.Invoke(null, null);
            Assert.Equal(Human(1), colMan.options.PlayerWithControl);
            passOn.Invoke(null, null);
            Assert.Equal(Human(0), colMan.options.PlayerWithControl);

            Human(0).PartyPoints.Add(new PartyPoints { Points = 3 });
            Human(1).PartyPoints.Add(new PartyPoints { Points = 1 });
            // 3 points against 1 is a lead of two, which is not enough; one more point for
            // Human(0) makes it three.
            Assert.False((bool)insurmountable.Invoke(partyScreen, null));
            Human(0).PartyPoints.Add(new PartyPoints { Points = 1 });
            Assert.True((bool)insurmountable.Invoke(partyScreen, null));
        }

        [Fact]
        public void ABattleEndsThreeSecondsAfterOnlyOneKartIsLeftStanding()
        {
            GameDriver.Play(PartyOfTwo);
            colMan.options.GameType = GameType.Battle;
            // Only the two humans take part, so one knockout leaves a single kart standing.
            colMan.players.InGamePlayers = colMan.players.InPartyHumanPlayers;
            // The finish timer starts from zero.
            colMan.levelFinishTickCount = 0f;
            Human(0).state = GameState.Race;
            Human(1).state = GameState.Race;

            // With two karts still racing, five seconds change nothing.
            Assert.False(colMan.LevelFinished(5f));
            Human(1).FinishBattle();
            // Once Human(1) is out the timer runs: after 2 seconds the level is not yet finished,
            // though the last kart is already marked Finished, and 1.5 more make 3.5 seconds, past
            // three.
            Assert.False(colMan.LevelFinished(2f));
            Assert.Equal(GameState.Finished, Human(0).state);
            Assert.True(colMan.LevelFinished(1.5f));
        }
    }
}
