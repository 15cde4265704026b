/*
 * Scrolls a vertical chain of level background textures at one of four table speeds, easing
 * between speeds when asked to change. Load sizes the view from the graphics device, and
 * LoadTextures fills the texture list and picks the first two screens. Each frame, Update moves
 * the shared screen position, and Draw paints the current texture there with the next one stacked
 * a scaled texture height above it. ScrollFaster, ScrollSlower and ScrollStop set a target speed
 * and an easing motion, which Update follows until the rate reaches the target. LoadTextures must
 * run before Update or Draw, because both read the textures it sets.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using GameLibrary.Audio;
using Ascension.GameObjects;
using Ascension.GameObjects.Enemies;
using Ascension.GameObjects.Enemies.Boss;

namespace Ascension.Levels
{
    /// <summary>
    /// Manages everything dealing with the background for a level, usually
    /// scrolling.
    /// </summary>
    public class BackgroundManager
    {
        /// <summary>
        /// STANDARD walks through the whole texture list, and SINGLESCREEN alternates between the
        /// two textures picked at load. STANDARD is the default because it is the enum's zero
        /// value.
        /// </summary>
        public enum ScrollBehavior
        {
            STANDARD,
            SINGLESCREEN
        }

        /// <summary>
        /// The values index the speeds array, so their order and count must match its four entries.
        /// Comparisons such as currentScrollStyle &lt; FAST rely on the values rising in order.
        /// </summary>
        public enum ScrollSpeed
        {
            STOPPED,
            SLOW,
            MEDIUM,
            FAST
        }
        /// <summary>
        /// REGULAR holds the table speed. The other three step scrollRate on each Update until it
        /// reaches the rate of nextScrollStyle, then switch back to REGULAR.
        /// </summary>
        public enum ScrollMotion
        {
            REGULAR,
            SPEEDUP,
            SLOWDOWN,
            SLOWTOSTOP
        }

        #region static members
        /// <summary>
        /// Static, so the device from the most recent Load is shared by every instance.
        /// </summary>
        public static GraphicsDevice graphicsDevice;
        #endregion

        #region private members

        private static Random levelChooser = new Random();

        /// <summary>
        /// Draw position of the current background. X stays at screen center, and Y runs from 0 up
        /// to the current texture's scaled height before wrapping.
        /// </summary>
        private Vector2 screenpos;
        /// <summary>
        /// Top-center of the current texture, so drawing at screenpos centers it horizontally.
        /// </summary>
        private Vector2 origin;
        /// <summary>
        /// Only Y is set, to the next texture's unscaled height. Draw scales it to place the next
        /// texture directly above the current one.
        /// </summary>
        private Vector2 texturesize;
        private Texture2D currentBackground;
        private Texture2D nextBackground;

        /// <summary>
        /// Index in texturesToScroll of the texture most recently taken as next. GetNextScreen
        /// advances it and wraps it to 0.
        /// </summary>
        private int currentScreenIndex;
        private int screenHeight;
        private int screenWidth;


        /// <summary>
        /// Static and overwritten by Load, so every instance shares the last value set.
        /// </summary>
        private static float scaleFactor = 2.5f;

        #region scroll manip
        /// <summary>
        /// Pixels per second added to screenpos.Y. It is kept between updates, so easing continues
        /// from the previous rate.
        /// </summary>
        float scrollRate;

        ScrollBehavior scrollingBehavior;
        #region private members
        internal ScrollBehavior ScrollingBehavior
        {
            get { return scrollingBehavior; }
            set { scrollingBehavior = value; }
        }
        ScrollSpeed currentScrollStyle;
        public ScrollSpeed CurrentScrollStyle
        {
            get { return currentScrollStyle; }
            set { currentScrollStyle = value; }
        }
        ScrollSpeed nextScrollStyle;
        public ScrollSpeed NextScrollStyle
        {
            get { return nextScrollStyle; }
            set { nextScrollStyle = value; }
        }
        ScrollMotion scrollMotion;
        public ScrollMotion ScrollingMotion
        {
            get { return scrollMotion; }
            set { scrollMotion = value; }
        }
        #endregion
        /// <summary>
        /// Pixels per second for STOPPED, SLOW, MEDIUM and FAST, indexed by the ScrollSpeed value.
        /// </summary>
        float[] speeds = new float[ 4 ] {0f,33f,66f,99f};
        /// <summary>
        /// Rate change per Update call, not per second, so easing from MEDIUM (66) to FAST (99)
        /// takes about 330 calls.
        /// </summary>
        float speedup = .1f;
        float slowdown = .1f;

        #endregion



        #endregion

        #region technical members
        private List<Texture2D> texturesToScroll = new List<Texture2D>();
        #endregion

        #region constructors
        /// <summary>
        /// Standard constructor builds the BackgroundManager with default settings.
        /// </summary>
        public BackgroundManager()
        {
            // nextScrollStyle keeps its default STOPPED until one of the scroll control methods
            // sets it.
            currentScrollStyle = ScrollSpeed.MEDIUM;
            scrollMotion = ScrollMotion.REGULAR;
        }
        /// <summary>
        /// Overloaded constructor to determine draw styles.
        /// </summary>
        public BackgroundManager( ScrollSpeed scrollStyle )
        {
            currentScrollStyle = scrollStyle;
            scrollMotion = ScrollMotion.REGULAR;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Loads content for the background manager.
        /// </summary>
        public void Load( GraphicsDevice device )
        {
            graphicsDevice = device;

            screenHeight = device.Viewport.Height;
            screenWidth = device.Viewport.Width;
            screenpos = new Vector2(screenWidth / 2, screenHeight / 2);
            // Scale is viewport width over 1024, so a width of 1280 gives 1.25 and 800 gives
            // 0.78125. Both textures are drawn with this scale.
            scaleFactor = screenWidth / 1024f;
        }
        public void LoadTextures(List<Texture2D> levelTextures)
        {
            // Appends rather than replaces, so call Clear first when loading another set of
            // textures.
            texturesToScroll.AddRange(levelTextures);
            currentScreenIndex = 0;
            // The index is advanced before the first read. With three or more textures, the
            // current screen is index 1 and the next is index 2; with two, they are 1 then 0; with
            // one, both are 0. An empty list makes the indexing throw ArgumentOutOfRangeException.
            GetNextScreen();
            currentBackground = texturesToScroll[currentScreenIndex];
            GetNextScreen();
            nextBackground = texturesToScroll[currentScreenIndex];
            origin = new Vector2(currentBackground.Width / 2, 0);
            texturesize = new Vector2(0, nextBackground.Height);
        }

        private int[] PopulateLevel(List<Texture2D> levelTextures, int levelLength)
        {
            Random rand = new Random();
            List<Texture2D> toRandomize = levelTextures;

            int[] configuration = new int[levelLength];

            for (int i = 0; i < levelLength; i++)
            {
                int value = rand.Next(toRandomize.Count);
                configuration[i] = value;
            }

            return configuration;
        } 
        /// <summary>
        /// Update properly scrolls the background.
        /// </summary>
        /// <param name="gameTime">The game time for scrolling.</param>
        public void Update(GameTime gameTime)
        {
            // Seconds since the last frame, so scroll distance does not depend on frame rate,
            // although the easing steps do.
            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // if regular do constant speed
            switch (scrollMotion)
            {
                case ScrollMotion.REGULAR:
                    // In steady motion the speed snaps to the table value. Easing starts from
                    // whatever scroll rate was last used.
                    scrollRate = speeds[(int)currentScrollStyle];
                    break;
                // The easing helpers change scrollRate in place and may switch scrollMotion back
                // to REGULAR for the next frame.
                case ScrollMotion.SPEEDUP:
                    scrollRate = ProcessSpeedUp();
                    break;
                case ScrollMotion.SLOWDOWN:
                    scrollRate = ProcessSlowDown();
                    break;
                case ScrollMotion.SLOWTOSTOP:
                    scrollRate = ProcessSlowToHalt();
                    break;
            }
            // At MEDIUM (66) with 1/60 s per frame, this adds 1.1 to Y.
            screenpos.Y += time * scrollRate;

            if (scrollingBehavior == ScrollBehavior.STANDARD)
            {
                // Once Y passes the current texture's scaled height, the next texture, already
                // drawn above, becomes current and a new next texture is taken from the list.
                if (screenpos.Y > currentBackground.Height*scaleFactor)
                {
                    currentBackground = nextBackground;
                    GetNextScreen();
                    nextBackground = texturesToScroll[currentScreenIndex];
                }
            }
            else
            {
                // Single-screen mode swaps two textures instead of moving through the list, once
                // the current one, at its scaled height, has scrolled past.
                if (screenpos.Y > currentBackground.Height * scaleFactor)
                {
                    Texture2D toSwitch = nextBackground;
                    nextBackground = currentBackground;
                    currentBackground = toSwitch;
                }
            }

            // Wraps Y by the new current texture's scaled height, keeping it in range after a
            // swap. For example, a height of 512 at scale 1.25 wraps at 640, so a Y of 642 becomes
            // 2.
            screenpos.Y = screenpos.Y % (currentBackground.Height * scaleFactor);
        }

        private void GetNextScreen()
        {
            // With one texture or none, the index stays 0 and the same screen repeats.
            if (texturesToScroll.Count <= 1)
            {
                currentScreenIndex = 0;
                return;
            }

            currentScreenIndex++;

            if (currentScreenIndex >= texturesToScroll.Count)
            {
                currentScreenIndex = 0;
            }
        }
        public void Draw(SpriteBatch batch)
        {
            // The current texture is skipped once its top edge has moved below the bottom of the
            // screen, leaving only the next one visible.
            if (screenpos.Y < screenHeight)
            {
                batch.Draw(currentBackground, screenpos, null, Color.White, 0.0f, origin, scaleFactor, SpriteEffects.None, 0.0f);
            }

            // Drawn one scaled texture height above the current texture, so the two form a
            // continuous strip.
            batch.Draw(nextBackground, screenpos - texturesize*scaleFactor, null, Color.White, 0.0f, origin, scaleFactor, SpriteEffects.None, 0.0f);
        }

        #region private helpers

        #region conditional statements
        private float ProcessSlowToHalt()
        {
            scrollRate -= slowdown;
            // Easing ends when the scroll rate reaches the target rate. The rate can pass it by up to
            // one step, and REGULAR then snaps it back to the table value.
            if (scrollRate <= speeds[(int)nextScrollStyle])
            {
                currentScrollStyle = nextScrollStyle;
                scrollMotion = ScrollMotion.REGULAR;
            }
            return scrollRate;
        }
        /// <summary>
        /// Adds speedup on each call and hands back to REGULAR once the target rate is met or
        /// passed.
        /// </summary>
        private float ProcessSpeedUp()
        {
            scrollRate += speedup;
            if (scrollRate >= speeds[(int)nextScrollStyle])
            {
                currentScrollStyle = nextScrollStyle;
                scrollMotion = ScrollMotion.REGULAR;
            }
            return scrollRate;
        }
        /// <summary>
        /// Works the same as ProcessSlowToHalt; the two differ only in the motion that selects
        /// them.
        /// </summary>
        private float ProcessSlowDown()
        {
            scrollRate -= slowdown;
            if (scrollRate <= speeds[(int)nextScrollStyle])
            {
                currentScrollStyle = nextScrollStyle;
                scrollMotion = ScrollMotion.REGULAR;
            }
            return scrollRate;
        }
        #endregion
        #endregion
        #endregion

        #region scroll control path
        public void ScrollFaster()
        {
            // Moves both current and next speed up one step at once, so the table speed and the
            // easing target agree while the rate still climbs gradually in SPEEDUP. Does nothing
            // at FAST.
            if (currentScrollStyle < ScrollSpeed.FAST)
            {
                nextScrollStyle = currentScrollStyle = (ScrollSpeed)((int)currentScrollStyle + 1);
                scrollMotion = ScrollMotion.SPEEDUP;
            }
        }
        public void ScrollSlower()
        {
            // Stops at SLOW, so STOPPED can only be reached through ScrollStop.
            if (currentScrollStyle > ScrollSpeed.SLOW)
            {
                nextScrollStyle  = currentScrollStyle = (ScrollSpeed)((int)currentScrollStyle - 1);
                scrollMotion = ScrollMotion.SLOWDOWN;
            }
        }
        public void ScrollStop()
        {
            // Leaves currentScrollStyle unchanged until ProcessSlowToHalt sees the rate fall to 0
            // and sets it to STOPPED.
            if (currentScrollStyle > ScrollSpeed.STOPPED)
            {
                nextScrollStyle = ScrollSpeed.STOPPED;
                scrollMotion = ScrollMotion.SLOWTOSTOP;
            }
        }
        #endregion

        public void Clear()
        {
            // Only empties the list. The current and next textures stay set until LoadTextures
            // runs again.
            texturesToScroll.Clear();
        }
    }
}
