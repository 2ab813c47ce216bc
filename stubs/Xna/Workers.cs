// Stands in for XNA 3.1 on this machine: keeps the game's worker threads (loaders started with
// new Thread) in step with the frames. A thread started from the game thread is noted as it starts,
// and the next frame waits for it to end, so a load finishes in game time, not in wall-clock time.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    internal static class Workers
    {
        static Thread gameThread;
        static readonly List<Thread> started = new List<Thread>();
        static readonly AsyncLocal<object> fromGame = new AsyncLocal<object>(Noted);

        static void Noted(AsyncLocalValueChangedArgs<object> args)
        {
            Thread thread = Thread.CurrentThread;
            if (args.ThreadContextChanged && args.CurrentValue != null && thread != gameThread && !thread.IsThreadPoolThread)
            {
                lock (started)
                {
                    if (!started.Contains(thread))
                        started.Add(thread);
                }
            }
        }

        internal static void Begin()
        {
            gameThread = Thread.CurrentThread;
            fromGame.Value = new object();
        }

        internal static void WaitAll()
        {
            while (true)
            {
                Thread thread;
                lock (started)
                {
                    if (started.Count == 0)
                        return;
                    thread = started[0];
                    started.RemoveAt(0);
                }
                thread.Join(TimeSpan.FromSeconds(60));
            }
        }
    }
}
