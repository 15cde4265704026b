/*
 * Draws a static credits page over a translucent full-screen overlay, and closes itself when the
 * active player presses B. Roles and names sit in two columns, with rows stepped down by the
 * height of one measured string. A title is centred near the top and the WEBSITE string is centred
 * on the bottom edge of the title-safe area. A B-button icon with a Back label sits at the
 * bottom-left. LoadContent must run before Draw, because Draw reads the button texture's width and
 * height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
namespace Ascension.MenuSystem
{
    public class CreditsScreen : GameScreen
    {
        #region constants
        const string CREDITS = "Credits";
        const string PRODUCER = "Producer";
        const string DEVELOPER = "Developer";
        const string DESIGNER = "Designer";
        const string NC = "Alex Rivers";
        const string EMAIL = "producer@studio.example";
        const string MUSIC = "Music";
        const string SFX = "Sound Effects";
        const string BB = "Sam Carter";
        const string BENMAIL = "composer@studio.example";
        const string SPECIAL_THANKS = "Special Thanks";
        const string CM = "Dana Fields";
        const string CP = "Jamie Lowe";
        const string BACK = "Back";
        const string WEBSITE = "http://www.studio.example";
        #endregion constants
        #region textures
        /// <summary>
        /// Icon drawn beside the Back label. It stays null until LoadContent runs, and Draw reads
        /// its size, so Draw depends on that call having happened.
        /// </summary>
        Texture2D bButton;
        #endregion textures

        #region update
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            PlayerIndex playerIndex;
            // Only a fresh B press by the player stored in ScreenManager.activePlayer counts. The
            // call fills playerIndex, but it is not needed here.
            if (ScreenManager.input.IsNewButtonPress(Buttons.B, ScreenManager.activePlayer, out playerIndex))
            {
                this.ExitScreen();
            }
        }
        #endregion update
        #region load content
        public override void LoadContent()
        {
            bButton = ScreenManager.content.Load<Texture2D>("ControllerImages\\xboxControllerButtonB");
        }
        #endregion load content

        #region draw
        public override void Draw(GameTime gameTime)
        {
            // Row height comes from one measured string rather than from the font's LineSpacing,
            // so every row below advances by exactly that height.
            float size = ScreenManager.Font.MeasureString(NC).Y;
            float line = 0;
            Rectangle bounds = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // The left column starts at 40% of the safe area's centre X, and the right column at
            // 66% of its width. For example, a safe area at X 64 that is 1152 wide has Center.X
            // 640, which gives a left column at 256 and a right column at 760.32.
            float leftSideOffset = bounds.Center.X * .4f;
            float rightSideOffset = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Width * .66f;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            // TitleSafeArea.Height is an int, so the division truncates before the result becomes
            // a float. A 648-pixel safe area gives 216, which is the Y of row 0.
            float height = ScreenManager.viewport.TitleSafeArea.Height / 3;

            Rectangle backgroundOverlay = new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width,
                ScreenManager.GraphicsDevice.Viewport.Height);
            // The overlay covers the whole viewport rather than only the safe area, dimming
            // whatever lies beneath by MasterTransparency.
            spriteBatch.Draw(ScreenManager.BlankOverlay, backgroundOverlay, ScreenManager.MasterTransparency);

            spriteBatch.DrawString(ScreenManager.Font, CREDITS, new Vector2(
                ScreenManager.viewport.TitleSafeArea.Center.X - ScreenManager.Font.MeasureString(CREDITS).X / 2,
                ScreenManager.viewport.TitleSafeArea.Height * .15f), Color.White);

            spriteBatch.DrawString(ScreenManager.Font, PRODUCER, new Vector2(leftSideOffset,
                height + size * line), Color.White);
            spriteBatch.DrawString(ScreenManager.Font, NC, new Vector2(rightSideOffset,
                height + size * line), Color.White);
            // The line counter sets each row's Y as height + size * line, so every increment moves
            // the next pair down one row.
            line++;

            spriteBatch.DrawString(ScreenManager.Font, DESIGNER, new Vector2(leftSideOffset,
                height + size * line), Color.White);
            spriteBatch.DrawString(ScreenManager.Font, EMAIL, new Vector2(rightSideOffset, height + size * line), Color.White);
            line++;

            spriteBatch.DrawString(ScreenManager.Font, DEVELOPER, new Vector2(leftSideOffset,
                height + size * line), Color.White);
            line++;
            // The second increment leaves an empty row between the role groups.
            line++;

            spriteBatch.DrawString(ScreenManager.Font, MUSIC, new Vector2(leftSideOffset,
                height + size * line), Color.White);
            spriteBatch.DrawString(ScreenManager.Font, BB, new Vector2(rightSideOffset,
                height + size * line), Color.White);
            line++;

            spriteBatch.DrawString(ScreenManager.Font, SFX, new Vector2(leftSideOffset,
                height + size * line), Color.White);
            spriteBatch.DrawString(ScreenManager.Font, BENMAIL,
                new Vector2(rightSideOffset, height + size * line), Color.White);
            line++;
            line++;
            // X is the safe area's centre minus half the text width. Y is the safe area's bottom
            // minus the text height, so the line's bottom edge rests on the safe area's bottom
            // edge.
            spriteBatch.DrawString(ScreenManager.Font, WEBSITE, new Vector2(
                ScreenManager.viewport.TitleSafeArea.Center.X - ScreenManager.Font.MeasureString(WEBSITE).X / 2,
                ScreenManager.viewport.TitleSafeArea.Bottom - ScreenManager.Font.MeasureString(WEBSITE).Y), Color.White);

            // back

            Rectangle bBounds = new Rectangle(ScreenManager.viewport.TitleSafeArea.Left,
                ScreenManager.viewport.TitleSafeArea.Bottom - bButton.Height, bButton.Width, bButton.Height);
            // The icon rectangle is anchored so that its bottom-left corner meets the safe area's
            // bottom-left corner, and it is drawn at the texture's own size.
            spriteBatch.Draw(bButton, bBounds, Color.White);
            // The Back label starts at the icon's right edge and is raised by half a row, so the
            // label's middle lines up with the icon's vertical centre.
            spriteBatch.DrawString(ScreenManager.Font, BACK, new Vector2(bBounds.Right,
                bBounds.Center.Y - size / 2), Color.White);

            spriteBatch.End();
            // The base draw runs after End, outside this batch.
            base.Draw(gameTime);
        }
        #endregion draw
    }
}
