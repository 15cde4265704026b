/*
 * Turns the options menu into an in-game pause menu. It reuses the four option entries and their
 * static values, adds resume, instructions and quit-to-title entries, and draws everything centred
 * on a panel over a full-screen overlay. Each way out saves the options and sets the static menu
 * status, to GAME on resume or MENU on quit. Initialize must run before Draw, since it loads the
 * option values and builds the panel rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using GameLibrary.Audio;
using Ascension.MenuSystem.Languages;

namespace Ascension.MenuSystem
{
    internal class PauseScreen : OptionsMenuScreen
    {
        #region Fields

        Texture2D background;
        Rectangle targetRectangle;
        Vector2 position;


        #endregion

        #region Initialization



        public PauseScreen()
            
        {
            // Create our menu entries.
            MenuEntry resume = new MenuEntry(Lang.EntryResumeGameplay, "Back to game");
            MenuEntry instructions = new MenuEntry("Instructions", "Instructions");
            MenuEntry quitToTitle = new MenuEntry(Lang.EntryReturnToMain, "Go to title");

            // The implicit base constructor has already built and filled the option entries, and
            // this call refreshes their text again.
            SetMenuEntryText();
            // Hook up menu event handlers.
            resume.Selected += OnCancel;
            instructions.Selected += instructionsEntry_Selected;
            quitToTitle.Selected += quitToTitleEntry_Selected;

            // Add entries to the menu.
            MenuEntries.Insert(0, resume);
            // The final order is resume, instructions, reticle speed, effects volume, music
            // volume, rumble, then quit. The inherited Back entry is removed, so resume covers
            // leaving the menu.
            menuEntries.Insert(1, instructions);
            MenuEntries.Add(quitToTitle);
            MenuEntries.Remove(backMenuEntry);

            // Overrides the true passed in by the options constructor.
            showGameLogo = false;
        }

        void instructionsEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddPauseScreen(new InstructionsScreen(), e.PlayerIndex);
        }

        #endregion

        #region Handle Input

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            MenuSystemManager.menuGameStatus = MenuSystemManager.GameStatus.GAME;

            SaveSettings();
            // Unlike the base OnCancel, this removes the screen through RemovePauseScreen instead
            // of ExitScreen. Both cancel and the resume entry end here.
            ScreenManager.RemovePauseScreen(this);
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void quitToTitleEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            MenuSystemManager.menuGameStatus = MenuSystemManager.GameStatus.MENU;

            SaveSettings();
            
            ScreenManager.ResetMenuSystem();
        }

        void resumeEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            MenuSystemManager.menuGameStatus = MenuSystemManager.GameStatus.GAME;
            SaveSettings();
            ScreenManager.RemovePauseScreen(this);
        }

        #endregion
        internal override void Initialize()
        {
            position = new Vector2(0, ScreenManager.Viewport.TitleSafeArea.Height / 3);

            // Runs the options Initialize first, so theLongest is measured before the panel uses
            // it.
            base.Initialize();
            // The panel spans the widest entry plus 50 on each side and starts 20 above the first
            // entry. Its height is the entry count times the first entry's line height in Font,
            // plus 25. For example, theLongest 300 with a centre X of 640 gives x 440 and width
            // 400.
            targetRectangle = new Rectangle((int)(ScreenManager.Viewport.TitleSafeArea.Center.X - theLongest / 2- 50), (int)(position.Y-20),
                                                        (int)(theLongest+100),
                                                            (int)(menuEntries.Count * ScreenManager.Font.MeasureString(menuEntries[0].Text).Y) + 25);
            background = ScreenManager.pauseBackground;
        }

        #region Update and Draw

        

        /// <summary>
        /// Draws the pause menu screen over a darkened overlay of the
        /// gameplay screen that is underneath us.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // force center adjustment
            position.Y = ScreenManager.viewport.TitleSafeArea.Height / 3;

            Rectangle screen = new Rectangle(0,0,ScreenManager.GraphicsDevice.Viewport.Width,ScreenManager.GraphicsDevice.Viewport.Height);
            

            

            spriteBatch.Begin();

            // The full-viewport overlay tinted by MasterTransparency is drawn first, then the
            // panel at alpha 200 of 255, so the entries drawn next sit on both.
            spriteBatch.Draw(ScreenManager.BlankOverlay, screen, ScreenManager.MasterTransparency);

            spriteBatch.Draw(background, targetRectangle, new Color(new Vector4(Color.Gray.ToVector3(), 200 / 255f)));

            

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];


                bool isSelected = IsActive && (i == selectedEntry);

                // Each entry is centred on its own text width in Font, unlike the fixed left
                // offset in MenuScreen. position.Y is reset above on each Draw because this loop
                // advances it.
                position.X = ScreenManager.Viewport.TitleSafeArea.Center.X - font.MeasureString(menuEntry.Text).X / 2f;


                menuEntry.Draw(this, position, isSelected, gameTime);

                position.Y += menuEntry.GetHeight(this);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
