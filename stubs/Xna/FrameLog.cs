// Stands in for XNA 3.1 on this machine: the only picture of the screen. Collects what sprite batches draw in a frame
// and, after each input line, prints the last frame's strings and [texture asset names] when they changed.
using System;
using System.Collections.Generic;
using System.Linq;


namespace Microsoft.Xna.Framework.Graphics
{
    internal static class FrameLog
    {
        static readonly object sync = new object();
        static List<string> frame = new List<string>();
        static HashSet<string> seen = new HashSet<string>();
        static List<string> lastFrame = new List<string>();
        static List<string> printed = new List<string>();

        internal static void Reset()
        {
            lock (sync)
            {
                frame = new List<string>();
                seen = new HashSet<string>();
                lastFrame = new List<string>();
                printed = new List<string>();
            }
        }

        internal static void BeginFrame()
        {
            lock (sync)
            {
                frame = new List<string>();
                seen = new HashSet<string>();
            }
        }

        internal static void Add(List<string> drawn)
        {
            lock (sync)
            {
                foreach (string entry in drawn)
                {
                    // A string or texture drawn twice in one frame is listed once here, at its
                    // first place, whereas XNA puts every draw on the screen.
                    if (seen.Add(entry))
                        frame.Add(entry);
                }
            }
        }

        internal static void EndFrame()
        {
            lock (sync)
            {
                lastFrame = frame;
                frame = new List<string>();
                seen = new HashSet<string>();
            }
        }

        internal static void Print(int frameNumber)
        {
            List<string> screen;
            lock (sync)
                screen = new List<string>(lastFrame);
            if (screen.SequenceEqual(printed))
                return;

            printed = screen;
            Console.Out.WriteLine("== frame " + frameNumber);
            foreach (string entry in screen)
                Console.Out.WriteLine(entry);
            Console.Out.Flush();
        }
    }
}
