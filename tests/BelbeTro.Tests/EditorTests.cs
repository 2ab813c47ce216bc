/*
 * Runs the game into a race with the pads and checks the in-race level editor: F1 enters and
 * leaves it, PageUp and PageDown step through levels, F5 saves, F12 clears the floors, and saved
 * floors load back as they were. Each test plays one game run through GameDriver and reads the
 * state after an input line from the last printed frame and from the static ScreenManager.colMan.
 * Tests that write into the Content/maps folder or change the trial flag put them back in a
 * finally block, because later runs in the same process read the same files and the same static
 * field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DrasaZo;
using GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace BelbeTro.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Six pad1.A presses with their waits pass the screens that follow the main menu, and the
        /// closing wait 360 leaves the race under way, so the first editor key sits at index
        /// ToRace.Length.
        /// </summary>
        static readonly string[] ToRace = GameDriver.ToMainMenu.Then(
            "pad1.A", "wait 30", "pad1.A", "wait 30", "pad1.A", "wait 30",
            "pad1.A", "wait 30", "pad1.A", "wait 30", "pad1.A", "wait 30", "wait 360");

        static readonly string Maps = Path.Combine(StorageContainer.TitleLocation, "Content/maps");

        /// <summary>
        /// Plays the lines in one run of the game; item i of the result is the screen printed last
        /// once line i has run, then the count of floors in the level.
        /// </summary>
        static string[] Play(params string[] lines)
        {
            List<string> after = new List<string>();
            List<object> steps = new List<object>();
            foreach (string line in lines)
            {
                steps.Add(line);
                // Each Action is queued right after its line, so it runs when the game asks for
                // the next line, once line i has been played; after[i] therefore matches lines[i].
                steps.Add((Action)(() => after.Add(GameDriver.LastFrame(GameDriver.Output.ToString()) + "floors=" + ScreenManager.colMan.floors.count)));
            }
            GameDriver.Play(steps.ToArray());
            return after.ToArray();
        }

        [Fact]
        public void InARaceF1EditsPageDownSwitchesF5SavesF12ClearsAndPauseEndsTheRace()
        {
            // The bytes are read before the run so that the finally block can restore 3.lvl
            // whatever the F5 save wrote.
            byte[] shipped = File.ReadAllBytes(Path.Combine(Maps, "3.lvl"));
            string[] lines = ToRace.Then(
                "F1", "wait 10", "PageDown", "wait 10", "PageDown", "wait 10", "F5", "wait 10",
                "F12", "wait 10", "F1", "wait 10", "F1", "wait 10", "Pause", "wait 10");
            int race = ToRace.Length;
            try
            {
                string[] after = Play(lines);

                // Odd offsets from race are the waits after each key: race + 1 follows F1, race +
                // 3 the first PageDown and race + 5 the second, so the level shown goes 0, then 4,
                // then 3.
                Assert.Contains("Lap 1/3", after[race - 1]);
                Assert.Contains("\n0\n", after[race + 1]);
                Assert.DoesNotContain("Lap 1/3", after[race + 1]);
                Assert.Contains("\n4\n", after[race + 3]);
                Assert.Contains("\n3\n", after[race + 5]);

                // F5 saves level 3: its 16 floors give back the shipped 3.lvl byte for byte, and
                // 3.eny and 3.col are written empty.
                Assert.EndsWith("floors=16", after[race + 7]);
                Assert.Equal(shipped, File.ReadAllBytes(Path.Combine(Maps, "3.lvl")));
                Assert.Equal(0, new FileInfo(Path.Combine(Maps, "3.eny")).Length);
                Assert.Equal(0, new FileInfo(Path.Combine(Maps, "3.col")).Length);

                // F12 empties the floor list; the next F1 leaves the editor and restarts level 3
                // with its 16 floors loaded from the file, and a second F1 returns to the editor
                // on level 3.
                Assert.EndsWith("floors=0", after[race + 9]);
                Assert.Contains("Lap 1/3", after[race + 11]);
                Assert.Contains("[Content/BackGrounds/3Map]", after[race + 11]);
                Assert.EndsWith("floors=16", after[race + 11]);
                Assert.Contains("\n3\n", after[race + 13]);
                Assert.EndsWith("floors=16", after[race + 13]);
                // Pause ends the race at once, so the results screen lists the positions, CPU
                // karts among them.
                Assert.Contains("Position", after[race + 15]);
                Assert.Contains("CPU-", after[race + 15]);
            }
            finally
            {
                // The level file is rewritten from the bytes read first, and the two files the
                // save created are removed.
                File.WriteAllBytes(Path.Combine(Maps, "3.lvl"), shipped);
                File.Delete(Path.Combine(Maps, "3.eny"));
                File.Delete(Path.Combine(Maps, "3.col"));
            }
        }

        [Fact]
        public void InEditModeLeftShiftShowsTheFloorPaletteOnlyWhileHeld()
        {
            int before = 0;
            string output = GameDriver.Play(ToRace.Then("F1", "wait 10"),
                (Action)(() => before = GameDriver.Output.ToString().Length), "LeftShift 20");
            // Only output printed after the action is split, so earlier frames are not counted;
            // exactly two frames are expected, the first while the key is held and the second
            // after it is released.
            string[] frames = output.Substring(before).Split("== frame ", StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(2, frames.Length);
            Assert.Contains("[Content/Floor/Select]", frames[0]);
            Assert.DoesNotContain("[Content/Floor/Select]", frames[1]);
        }

        [Fact]
        public void FloorsSavedByTheEditorLoadBackAsTheSameLayout()
        {
            GameDriver.Play(ToRace.Then("F1", "wait 10"));
            CollectionManager colMan = ScreenManager.colMan;
            List<string> before = FloorsOf(colMan);
            string copy = Path.Combine(Maps, "EditorCopy.lvl");
            try
            {
                // SaveLevel and LoadLevel are called directly on the editor the run left behind;
                // Reset between them empties the list, so the floors compared afterwards can only
                // come from the file.
                colMan.floorsEditor.SaveLevel("EditorCopy", false);
                colMan.floors.Reset();
                Assert.Equal(0, colMan.floors.count);
                colMan.floorsEditor.LoadLevel("EditorCopy", false);

                Assert.Equal(16, before.Count);
                Assert.Equal(before, FloorsOf(colMan));
                // Each floor takes 25 bytes in the file, so 16 floors make 400.
                Assert.Equal(25 * 16, new FileInfo(copy).Length);
            }
            finally
            {
                File.Delete(copy);
            }
        }

        static List<string> FloorsOf(CollectionManager colMan)
        {
            List<string> floors = new List<string>();
            for (int i = 0; i < colMan.floors.count; i++)
            {
                FloorsObject f = (FloorsObject)colMan.floors.objects[i];
                // Every field is kept in list order, so comparing the two lists also checks that
                // the file preserves the order of the floors.
                floors.Add(string.Join(",", f.x, f.y, f.subType, f.rotZ, f.sizeX, f.sizeY, f.isStatic));
            }
            return floors;
        }

        [Theory]
        [InlineData(true, "4")]
        [InlineData(false, "9")]
        public void PageUpAndPageDownStepThroughTheRaceLevelsAndWrap(bool trial, string belowZero)
        {
            // The trial flag is a private static field of Guide, so it is set through reflection
            // and stays set for later runs until changed.
            FieldInfo isTrialMode = typeof(Guide).GetField("isTrialMode", BindingFlags.NonPublic | BindingFlags.Static);
            string[] lines = ToRace.Then(
                "F1", "wait 10", "PageUp", "wait 10", "PageUp", "wait 10",
                "PageDown", "wait 10", "PageDown", "wait 10", "PageDown", "wait 10");
            // From level 0, two PageUps reach 2, and three PageDowns come back past 0 to the last
            // level: 4 in trial, 9 otherwise.
            string[] expected = { "0", "1", "2", "1", "0", belowZero };
            isTrialMode.SetValue(null, trial);
            try
            {
                string[] after = Play(lines);

                for (int i = 0; i < expected.Length; i++)
                {
                    // ToRace.Length is F1 and + 1 its wait; each later key and its wait take two
                    // lines, so i = 5 reads index ToRace.Length + 11.
                    string screen = after[ToRace.Length + 1 + 2 * i];
                    Assert.Contains("\n" + expected[i] + "\n", screen);
                    Assert.Contains("[Content/BackGrounds/" + expected[i] + "Sky]", screen);
                    // The floor count expected on screen is the level file's length divided by its
                    // 25 bytes per floor.
                    Assert.EndsWith("floors=" + new FileInfo(Path.Combine(Maps, expected[i] + ".lvl")).Length / 25, screen);
                }
            }
            finally
            {
                // The flag is set back to true, the state in which the other tests start.
                isTrialMode.SetValue(null, true);
            }
        }
    }
}
