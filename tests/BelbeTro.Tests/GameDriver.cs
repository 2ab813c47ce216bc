using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelbeTro;

namespace BelbeTro.Tests
{
    /// <summary>
    /// Runs the real game as a player would: input lines on standard input, the printed frames on
    /// standard output. Saves go to a folder of the test run's own.
    /// </summary>
    static class GameDriver
    {
        public static readonly string[] ToMainMenu = { "wait 120", "wait 300", "Enter", "wait 120" };

        public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "BelbeTro.Tests." + Environment.ProcessId);

        /// <summary>The game being played, and what it has printed so far.</summary>
        public static Game1 Game;
        public static StringWriter Output;

        static GameDriver()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
        }

        /// <summary>
        /// Plays the steps: a string is an input line, an array holds more steps, an Action runs
        /// between two lines on the game's own thread. Returns what the game printed, and the
        /// input it left unread.
        /// </summary>
        public static string Play(out string unread, params object[] steps)
        {
            StepReader input = new StepReader(steps);
            StringWriter output = Output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(input);
            Console.SetOut(output);
            try
            {
                using (Game = new Game1())
                {
                    Game.Run();
                }
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            unread = input.Unread();
            return output.ToString();
        }

        public static string Play(params object[] steps)
        {
            string unread;
            return Play(out unread, steps);
        }

        public static string[] Then(this string[] first, params string[] more)
        {
            return first.Concat(more).ToArray();
        }

        /// <summary>The text of the last frame printed.</summary>
        public static string LastFrame(string output)
        {
            int at = output.LastIndexOf("== frame ");
            return at < 0 ? "" : output.Substring(at);
        }

        class StepReader : TextReader
        {
            readonly Queue<object> steps = new Queue<object>();

            public StepReader(object[] steps)
            {
                Add(steps);
            }

            void Add(object[] more)
            {
                foreach (object step in more)
                {
                    if (step is object[])
                        Add((object[])step);
                    else
                        steps.Enqueue(step);
                }
            }

            public override string ReadLine()
            {
                while (steps.Count > 0)
                {
                    object step = steps.Dequeue();
                    Action action = step as Action;
                    if (action == null)
                        return (string)step;
                    action();
                }
                return null;
            }

            public string Unread()
            {
                return string.Concat(steps.OfType<string>().Select(line => line + "\n"));
            }
        }
    }
}
