/*
 * Entry point that creates the game, runs its loop, then exits the process.
 */
using System;

namespace Chaos
{
    class Program
    {
        static void Main(string[] args)
        {
            MLPGame game = new MLPGame();
            game.Run();
            Environment.Exit(0);
        }
    }
}
