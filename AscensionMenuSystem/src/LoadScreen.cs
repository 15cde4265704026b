using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Ascension.MenuSystem
{
    /// <summary>
    /// Loading screen.
    /// </summary>
    internal class LoadScreen : GameScreen
    {
        #region Constants
        /// <summary>
        /// Bottom constant colour blend amount
        /// </summary>
        private const int MIN_COLOUR_BLEND = 0;

        /// <summary>
        /// Top constant colour blend amount
        /// </summary>
        private const int MAX_COLOUR_BLEND = 100;
        #endregion

        #region Fields
        /// <summary>
        /// Taken from the manager in LoadContent. Draw needs it, so LoadContent must run first.
        /// </summary>
        private Texture2D texture;

        /// <summary>
        /// Current blend amount of the startup item's colour. Assumes black background.
        /// </summary>
        private int currentColour = 0;

        /// <summary>
        /// Textual item displayed at startup
        /// </summary>
        string toShow = "";

        Color titleColor = Color.Yellow;

        /// <summary>
        /// First colour in the 2-colour startup sequence
        /// </summary>
        Color startColour = Color.Yellow;

        /// <summary>
        /// Second, mid-way startup sequence colour
        /// </summary>
        Color midColour = Color.Orange;

        /// <summary>
        /// Final startup sequence colour
        /// </summary>
        Color stopColour = Color.Red;

        bool colourIsIncrementing = true;

        /// <summary>
        /// One step per Update call, so a full 0 to 100 to 0 cycle takes 200 updates, about 3.3 s
        /// at 60 updates per second. Keep 100 a multiple of this rate, or currentColour overshoots
        /// and the blend extrapolates past red.
        /// </summary>
        int fadeRate = 1;
        #endregion

        #region Constructors
        public LoadScreen()
        {
            toShow = "Loading...";
            titleColor = startColour;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Update this game screen
        /// </summary>
        /// <param name="gameTime">Game time of application</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Advances once per call regardless of elapsed time.
            PulsateColour();

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

       
        public override void LoadContent()
        {
            texture = ScreenManager.teamLogo;
            
            base.LoadContent();

        }

        /// <summary>
        /// Pulsates and oscillates colours between the maximum and minimum blend amounts using interpolation
        /// and colours for start, middle and end.
        /// </summary>
        private void PulsateColour()
        {
            if (colourIsIncrementing)
            {
                currentColour+=fadeRate;

                // Stop through colours, from top blend amount
                if (currentColour >= MAX_COLOUR_BLEND)
                    colourIsIncrementing = false;
            }
            else
            {
                currentColour-=fadeRate;

                // Stop through colours, from bottom blend amount
                if (currentColour <= MIN_COLOUR_BLEND)
                    colourIsIncrementing = true;
            }

            // get the blend colour
            titleColor = GetBlendedColour(currentColour);
        }

        /// <summary>
        /// Gets the blend colour.
        /// </summary>
        /// <param name="percentage">The percentage.</param>
        private Color GetBlendedColour(int percentage)
        {
            // 0..49 blends yellow to orange and 50..100 blends orange to red. At 25, p is 0.5 and
            // green is 255 + (165 - 255) * 0.5 = 210.
            if (percentage < 50)
            {
                return Interpolate(startColour, midColour, percentage / 50.0);
            }
            else
            {
                return Interpolate(midColour, stopColour, ((percentage - 50) / 50.0));
            }
        }

        /// <summary>
        /// Interpolate between two colors using linear interpolation
        /// </summary>
        /// <param name="begin">Color to interpolate from</param>
        /// <param name="end">Color to interpolate to</param>
        /// <param name="p">Percentage of colour to blend in</param>
        /// <returns>Blended Color</returns>
        private Color Interpolate(Color begin, Color end, double p)
        {
            double blendedRed =     QuickLERP(begin.R, end.R, p);
            double blendedGreen =   QuickLERP(begin.G, end.G, p);
            double blendedBlue =    QuickLERP(begin.B, end.B, p);
            // Channels are truncated toward zero, so 127.5 becomes 127.
            return new Color((int)blendedRed, (int)blendedGreen, (int)blendedBlue);
        }

        /// <summary>
        /// Performs the a quick LERP calculation of the two target colours and the blend amount.
        /// </summary>
        /// <param name="start">Range start</param>
        /// <param name="stop">Range stop</param>
        /// <param name="percentage">Percentage of colour to blend in</param>
        /// <returns>Calculated LERPed colour for that colour's corresponding channel</returns>
        private double QuickLERP(byte start, byte stop, double percentage)
        {
            // The byte operands are promoted to int, so a falling channel (stop below start) gives
            // a negative difference rather than wrapping.
            return start + ((stop - start) * percentage);
        }

        /// <summary>
        /// Draw a loading screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            // Get graphics
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Calculations on size of the text to display on screen
            Vector2 fontOrigin = font.MeasureString(toShow) / 2;

            float textScale = 2.0f;

            Vector2 textPosition = new Vector2(ScreenManager.Viewport.TitleSafeArea.Center.X, ScreenManager.Viewport.TitleSafeArea.Center.Y);

            // Draw the text to the screen
            spriteBatch.Begin();

            // draw the splash
            Rectangle splash = new Rectangle(ScreenManager.viewport.Width/2 - texture.Width/2, ScreenManager.viewport.Height/2 - texture.Height/2, texture.Width, texture.Height);
            // The splash centres on the full viewport while the text centres on the title-safe
            // area, so the text lands over the logo's middle.
            spriteBatch.Draw(texture, splash, Color.White);

            spriteBatch.DrawString(font, toShow, textPosition, titleColor,
                    0.0f, fontOrigin, textScale, SpriteEffects.None, 0.0f);

            spriteBatch.End();
        }

       #endregion
    }
}
