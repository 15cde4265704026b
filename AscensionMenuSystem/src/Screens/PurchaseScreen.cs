using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Ascension.MenuSystem.Screens
{
    /// <summary>
    /// A full-screen prompt for trial players. A opens the marketplace and B cancels.
    /// </summary>
    class PurchaseScreen : MenuScreen
    {
        Texture2D purchaseScreen;

        public PurchaseScreen()
            : base(string.Empty, false)
        {

        }

        /// <summary>
        /// Load the content
        /// </summary>
        public override void LoadContent()
        {
            purchaseScreen = ScreenManager.content.Load<Texture2D>("GameScreens\\purchase_prompt");

            base.LoadContent();
        }

        /// <summary>
        /// Update method
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // If the player is no longer in trial mode, they have purchased the game, so we can exit this screen
            if (!Guide.IsTrialMode)
            {
                // This screen closes by itself as soon as trial mode ends. base.Update still runs
                // this frame so the exit transition can proceed.
                ExitScreen();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Handle input from the player
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Only input from the manager's active player counts here, not the screen's
            // ControllingPlayer. A and B are checked separately, so both can act in the same
            // frame.
            PlayerIndex player = ScreenManager.activePlayer;
            PlayerIndex check;

            // Does the player want to purchase the game?
            if (input.IsNewButtonPress(Buttons.A, player, out check))
                Guide.ShowMarketplace(player);

            // Does the player want to cancel the screen?
            if (input.IsNewButtonPress(Buttons.B, player, out check))
                OnCancel(player);
        }

        /// <summary>
        /// Draw method
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The prompt is stretched to the title-safe area rather than the full viewport.
            Rectangle safeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.Draw(purchaseScreen, safeArea, Color.White);
            ScreenManager.SpriteBatch.End();
        }
    }
}
