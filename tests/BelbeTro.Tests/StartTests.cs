/*
 * Runs the game from start to the main menu and checks the text output Play returns, which holds
 * menu labels and bracketed content paths, along with the input lines it left unread.
 */
using GameStateManagement;
using Xunit;

namespace BelbeTro.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsThroughTheIntroToTheMainMenuAndQuitsFromIt()
        {
            string unread;
            string output = GameDriver.Play(out unread, GameDriver.ToMainMenu.Then(
                "Down", "wait 10", "Up", "wait 10", "Up", "wait 10", "Enter", "wait 30", "Enter", "wait 30", "Down"));

            Assert.Contains("Play BelbeTro", output);
            Assert.Contains("Purchase full Version", output);
            Assert.Contains("[Content/Img/TrialStamp]", output);
            Assert.Contains("Quit to the dashboard?", GameDriver.LastFrame(output));
            // Play stopped with the quit box in its last frame, leaving the final wait and Down
            // unread, one per line.
            Assert.Equal("wait 30\nDown\n", unread);
        }

        [Fact]
        public void CancellingTheQuitBoxLeavesTheMenuWorking()
        {
            string unread;
            string output = GameDriver.Play(out unread, GameDriver.ToMainMenu.Then(
                "Escape", "wait 30", "Escape", "wait 30", "Enter", "wait 60"));

            Assert.Contains("Quit to the dashboard?", output);
            Assert.DoesNotContain("Quit to the dashboard?", GameDriver.LastFrame(output));
            Assert.Contains("[Content/PlayerSelect/Background]", GameDriver.LastFrame(output));
            // An empty string means every input line was consumed.
            Assert.Equal("", unread);
        }
    }
}
