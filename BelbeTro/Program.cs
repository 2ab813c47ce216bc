/*
 * Starts the game by creating Game1, running its loop and disposing of it on exit.
 */
using DrasaZo;
using BravoDor.AI;

namespace BelbeTro
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
