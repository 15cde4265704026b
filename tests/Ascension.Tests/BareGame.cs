using System;
using Microsoft.Xna.Framework;
using Xunit;

// MonoGame's games, devices and audio belong to one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ascension.Tests
{
    /// <summary>
    /// A bare game with a graphics device and the content folder, for tests of the library parts.
    /// </summary>
    public sealed class BareGame : IDisposable
    {
        public Game Game { get; } = new Game();

        public BareGame()
        {
            new GraphicsDeviceManager(Game) { PreferredBackBufferWidth = 1280, PreferredBackBufferHeight = 720 };
            Game.Content.RootDirectory = "Content";
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
