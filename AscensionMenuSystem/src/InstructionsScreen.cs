/*
 * Shows a series of instruction images over a dimmed background. A pages forward, B pages back,
 * and Y leaves at once. Paging past either end also closes the screen. LoadContent copies the
 * manager's images into a local list, HandleInput moves an index through it, and Draw renders the
 * image at that index. HandleExit closes the screen through whichever of the manager's collections
 * holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Ascension.MenuSystem
{
    /// <summary>
    /// The instructions screen for the game
    /// </summary>
    class InstructionsScreen : GameScreen
    {

        /// <summary>
        /// Local copy of the manager's instruction images, filled in LoadContent and indexed by
        /// currentScreen in Draw.
        /// </summary>
        List<Texture2D> instructionScreens;
        /// <summary>
        /// Index of the page being shown; it starts at 0 as an int default and moves by one per
        /// button press.
        /// </summary>
        int currentScreen;

        public InstructionsScreen()
            : base()
        {
        }

        public override void LoadContent()
        {

            instructionScreens = new List<Texture2D>();
            // AddRange copies the elements into a new list, so this list does not grow or shrink
            // with the manager's list.
            instructionScreens.AddRange(ScreenManager.instructionScreens);
            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {


            PlayerIndex playerIndex;
            // Only presses from the active player count. With three images, A on index 2 makes the
            // index 3, which equals Count, so the screen closes.
            if (input.IsNewButtonPress(Buttons.A, ScreenManager.ActivePlayer, out playerIndex))
            {
                currentScreen++;

                if (currentScreen >= instructionScreens.Count)
                {
                    HandleExit();
                }
            }
            if (input.IsNewButtonPress(Buttons.B, ScreenManager.ActivePlayer, out playerIndex))
            {
                currentScreen--;

                // B on the first page drops the index to -1 and closes the screen, so backing out
                // of page one leaves the instructions.
                if (currentScreen < 0)
                {
                   HandleExit();
                }
            }

            // Y closes the screen from any page without stepping through the rest.
            if (input.IsNewButtonPress(Buttons.Y, ScreenManager.ActivePlayer, out playerIndex))
            {
                HandleExit();
            }
        }

        private void HandleExit()
        {
            // The screen may sit in either the normal screen list or the pause screen list, and
            // each needs its own exit call. If it is in neither list, nothing happens.
            if (ScreenManager.screens.Contains(this))
            {
                ExitScreen();
            }
            else if (ScreenManager.pauseScreens.Contains(this))
            {
                ExitPauseScreen();
            }
        }
        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {


            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {   
            Rectangle bounds = new Rectangle(0, 0,
                                             ScreenManager.GraphicsDevice.Viewport.Width,
                                             ScreenManager.GraphicsDevice.Viewport.Height);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;  

            spriteBatch.Begin();

            // Stretches the blank overlay across the whole viewport, tinted by MasterTransparency,
            // to dim what lies underneath before the page is drawn.
            spriteBatch.Draw(ScreenManager.BlankOverlay, bounds, ScreenManager.MasterTransparency);

            // Fits the page into the title safe area, the part of the viewport that stays visible
            // on televisions.
            spriteBatch.Draw(instructionScreens[currentScreen], ScreenManager.Viewport.TitleSafeArea, Color.White);


            spriteBatch.End();
            

        }
    }

}
