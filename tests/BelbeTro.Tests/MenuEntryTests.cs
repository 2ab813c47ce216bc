/*
 * Drives the main menu's entries with the arrow keys and Enter: options saved and read back at the
 * next start, the How to Play pages, the credits and the trial's purchase prompt. Each test plays
 * one or two game runs through GameDriver and checks the printed output, the last frame and the
 * static collection manager. The entries are reached by counting Down presses from the top: one
 * for How to Play, two for the options, three for the credits and four for the purchase.
 */
using System.IO;
using DrasaZo;
using GameStateManagement;
using Xunit;

namespace BelbeTro.Tests
{
    public class MenuEntryTests
    {
        /// <summary>
        /// The file the game reads and writes options and awards to, under the save folder that
        /// GameDriver points XDG_DATA_HOME at.
        /// </summary>
        static readonly string SaveFile = Path.Combine(GameDriver.SaveFolder, "BelbeTro", "savegame.sav");

        [Fact]
        public void OptionsAreSavedAndComeBackAtTheNextStart()
        {
            // A save holding only awards: a gold one in the first slot of the grid.
            Directory.CreateDirectory(Path.GetDirectoryName(SaveFile));
            using (BinaryWriter writer = new BinaryWriter(File.Open(SaveFile, FileMode.Create)))
            {
                // Nine shorts, 18 bytes in all: Gold in slot 0 and None in the other eight.
                for (int i = 0; i < 9; i++)
                    writer.Write((short)(i == 0 ? Award.Gold : Award.None));
            }
            try
            {
                // Down, Down and Enter open the options; the arrow presses move through the
                // entries and change the values the second run checks, and the last Enters leave
                // through Save and Return.
                string first = GameDriver.Play(GameDriver.ToMainMenu.Then(
                    "Down", "Down", "Enter", "wait 30",
                    "Left", "Left", "Down", "Right", "Down", "Right", "Right", "Down", "Right",
                    "Down", "Enter", "Down", "Enter", "wait 60"));

                Assert.Contains("[Content/Img/AwardGold]", first);
                Assert.Contains("Save and Return", first);
                Assert.Contains("Main Menu", GameDriver.LastFrame(first));
                Assert.DoesNotContain("Award", GameDriver.LastFrame(first));

                // A new start: the margins begin at their first values again.
                CollectionManager.safeX = 40;
                CollectionManager.safeY = 30;
                // safeX and safeY are static and still hold the first run's values, so they are
                // set back first; reading 50 and 35 afterwards shows they came from the saved
                // file.
                string second = GameDriver.Play(GameDriver.ToMainMenu);

                GameOptions options = ScreenManager.colMan.options;
                Assert.Equal(0.8f, options.MusicVolume, 3);
                Assert.Equal(1.1f, options.SFXVolume, 3);
                Assert.Equal(50, CollectionManager.safeX);
                Assert.Equal(35, CollectionManager.safeY);
                // The gold award the first run read from the file is not there at the second
                // start.
                Assert.Equal(Award.None, options.Awards[0, 0]);
                Assert.DoesNotContain("Award", GameDriver.LastFrame(second));
            }
            finally
            {
                // The statics are restored whatever the outcome, because every later run in this
                // process shares them.
                File.Delete(SaveFile);
                CollectionManager.safeX = 40;
                CollectionManager.safeY = 30;
            }
        }

        [Fact]
        public void HowToPlayStopsAtTheFirstPageAndLeavesPastTheLast()
        {
            // Down and Enter open How to Play; Left on the first page keeps it there, the Right
            // presses step through the pages, and the final Right leaves for the main menu.
            string output = GameDriver.Play(GameDriver.ToMainMenu.Then(
                "Down", "Enter", "wait 90", "Left", "wait 10",
                "Right", "Right", "Enter", "Right", "Right", "Right", "Right", "wait 10", "Right", "wait 60"));

            Assert.Contains("'B' button to exit.", output);
            Assert.Contains("Items", output);
            Assert.Contains("Main Menu", GameDriver.LastFrame(output));
            Assert.DoesNotContain("Items", GameDriver.LastFrame(output));
        }

        [Fact]
        public void CreditsIgnoreAPressInTheFirstSecondAndLeaveOnALaterOne()
        {
            // The first Enter, 20 frames after the credits open, is ignored; the one after a
            // further 60 frames leaves them.
            string output = GameDriver.Play(GameDriver.ToMainMenu.Then(
                "Down", "Down", "Down", "Enter", "wait 20", "Enter", "wait 60", "Enter", "wait 60"));

            Assert.Contains("Tafel Lager", output);
            Assert.Contains("Main Menu", GameDriver.LastFrame(output));
            Assert.DoesNotContain("Tafel Lager", GameDriver.LastFrame(output));
        }

        [Fact]
        public void PurchaseInTheTrialAsksToSignInAndReturnsToAWorkingMenu()
        {
            // Four Downs reach the purchase entry; afterwards three Ups land on How to Play, whose
            // page text shows that the menu still answers input.
            string output = GameDriver.Play(GameDriver.ToMainMenu.Then(
                "Down", "Down", "Down", "Down", "Enter", "wait 30", "Enter", "wait 30",
                "Up", "Up", "Up", "Enter", "wait 90"));

            Assert.Contains("Current profile can't purchase, do you wish to sign in?", output);
            Assert.True(ScreenManager.colMan.isTrial);
            Assert.Contains("'B' button to exit.", GameDriver.LastFrame(output));
        }
    }
}
