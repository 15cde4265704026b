/*
 * Checks when a single-screen BackgroundManager swaps to its next texture while scrolling: the
 * swap must wait for the texture's scaled height, not its pixel height. Two 4x400 textures scale
 * to 500 high, and the time steps move the scroll just short of that and then past it.
 */
using System;
using System.Collections.Generic;
using Ascension.Levels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Ascension.Tests
{
    public class LevelTests : IClassFixture<BareGame>
    {
        readonly BareGame bare;

        public LevelTests(BareGame bare)
        {
            this.bare = bare;
        }

        [Fact]
        public void A_single_screen_background_swaps_once_its_scaled_height_has_scrolled_past()
        {
            // 1280 pixels wide: the backgrounds are drawn at 1.25 times their size.
            var background = new BackgroundManager { ScrollingBehavior = BackgroundManager.ScrollBehavior.SINGLESCREEN };
            background.Load(bare.Game.GraphicsDevice);
            background.LoadTextures(new List<Texture2D> { new Texture2D(bare.Game.GraphicsDevice, 4, 400), new Texture2D(bare.Game.GraphicsDevice, 4, 400) });
            // The shown texture is compared by reference, so the two loaded textures must be
            // distinct objects.
            var shown = GameScript.Field<Texture2D>(background, "currentBackground");
            // From 360 at 66 pixels a second to 450, past the unscaled height only.
            background.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(90 / 66.0)));
            Assert.Same(shown, GameScript.Field<Texture2D>(background, "currentBackground"));
            // To 520, past the scaled height of 500.
            background.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(70 / 66.0)));
            Assert.NotSame(shown, GameScript.Field<Texture2D>(background, "currentBackground"));
        }
    }
}
