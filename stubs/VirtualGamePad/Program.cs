// Starts the real game with the keyboard-driven virtual controller (VirtualGamePad.cs) on PlayerIndex.One.
using System;

namespace Ascension.Stubs
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            using var game = new AscensionGame();
            game.Components.Add(new VirtualGamePad(game));
            game.Run();
        }
    }
}
