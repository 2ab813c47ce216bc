using System;
using System.IO;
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

        static GameDriver()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
        }

        /// <summary>Plays the lines; returns what the game printed and what input it left unread.</summary>
        public static string Run(out string unread, params string[] lines)
        {
            StringReader input = new StringReader(string.Join("\n", lines) + "\n");
            StringWriter output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(input);
            Console.SetOut(output);
            try
            {
                using (Game1 game = new Game1())
                {
                    game.Run();
                }
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            unread = input.ReadToEnd();
            return output.ToString();
        }

        public static string Run(params string[] lines)
        {
            string unread;
            return Run(out unread, lines);
        }

        public static string[] Then(this string[] first, params string[] more)
        {
            string[] all = new string[first.Length + more.Length];
            first.CopyTo(all, 0);
            more.CopyTo(all, first.Length);
            return all;
        }

        /// <summary>The text of the last frame printed.</summary>
        public static string LastFrame(string output)
        {
            int at = output.LastIndexOf("== frame ");
            return at < 0 ? "" : output.Substring(at);
        }
    }
}
