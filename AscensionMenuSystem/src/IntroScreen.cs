/*
 * Shows a single press-start entry and replaces the usual menu input with one check. A select
 * press from any player triggers that entry, which records that player as the active one and
 * pushes the main menu with that player in control.
 */
using Microsoft.Xna.Framework;
using Ascension.MenuSystem.Languages;

namespace Ascension.MenuSystem
{
    /// <summary>
    /// The intro screen waits for a player to press start.
    /// </summary>
    internal class IntroScreen : MenuScreen
    {
        private MenuEntry pressStart;

        /// <summary>
        /// Constructor.
        /// </summary>
        public IntroScreen()
            : base(string.Empty, true)
        {
            pressStart = new MenuEntry(Lang.EntryPressStart, "Press start");

            MenuEntries.Add(pressStart);

            pressStart.Selected += pressStart_Selected;
        }

        void pressStart_Selected(object sender, PlayerIndexEventArgs e)
        {
                ScreenManager.activePlayer = e.PlayerIndex;
                ScreenManager.AddScreen(new MainMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Base HandleInput is not called, so up, down, cancel and the confirm sound are not
        /// handled here. Passing null to IsMenuSelect accepts any pad and reports which one
        /// pressed.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (input.IsMenuSelect(null,out playerIndex))
            {
                OnSelectEntry(0, playerIndex);
            }
        }
        public override void LoadContent()
        {
            
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
