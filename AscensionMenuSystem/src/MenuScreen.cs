using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Ascension.MenuSystem.Languages;
using GameLibrary.Audio;

namespace Ascension.MenuSystem
{
   /// <summary>
   /// Base for list menus. Entries are drawn top to bottom, and selectedEntry indexes menuEntries.
   /// </summary>
   internal abstract class MenuScreen : GameScreen
    {
        protected List<MenuEntry> menuEntries = new List<MenuEntry>();
        protected int selectedEntry = 0;

        // The title at the top of the menu.
        private string menuTitle;
        /// <summary>
        /// Width in pixels of the widest entry text in SelectFont, filled by subclasses through
        /// FetchLongest.
        /// </summary>
        protected float theLongest;

        /// <summary>
        /// Gets the title at the top of the menu screen.
        /// </summary>
        public string MenuTitle
        {
            get { return menuTitle; }
            set { }
        }

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }


        public MenuScreen(string menuTitle, bool showLogo)
        {
            // Runs before any derived constructor builds its entries, so Lang strings read there
            // use the system culture.
            Lang.Culture = CultureInfo.CurrentCulture;


            this.menuTitle = menuTitle;

            // Zero times make ExitScreen remove a menu at once instead of going through IsExiting.
            TransitionOnTime = TimeSpan.FromSeconds(0.0);

            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            showGameLogo = showLogo;
        }

        /// <summary>
        /// Returns 0 for an empty list. It needs ScreenManager, so call it from Initialize or
        /// later, not from a constructor.
        /// </summary>
        protected float FetchLongest()
        {
            float size = 0.0f;
            foreach (MenuEntry entry in menuEntries)
            {
                float current = ScreenManager.SelectFont.MeasureString(entry.Text).X;

                if (size < current)
                {
                    size = current;
                }
            }
            return size;
        }

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Clamped at the first entry. A non-selectable entry causes one further step, so
                // only a single such neighbour is passed over; past the first entry, the
                // selection goes back to the entry below the skipped one.
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = 0;

                if (!menuEntries[selectedEntry].IsSelectable)
                    selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry += 2;
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                // At the last entry the increment is undone, so the selection stays put.
                if (selectedEntry >= menuEntries.Count)
                    selectedEntry--;

                if (!menuEntries[selectedEntry].IsSelectable)
                    selectedEntry++;

                // Past the last entry, the selection goes back to the entry above the skipped one.
                if (selectedEntry >= menuEntries.Count)
                    selectedEntry -= 2;
            }            

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            PlayerIndex playerIndex;
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // The confirm sound plays before the handler runs, since the handler may push or
                // remove screens.
                ScreenManager.theAudioEngine.PlaySFX(AudioEngine.SFX.Menu_Confirm, ScreenManager.options.SFXVolume);
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Only an active screen highlights an entry, so a covered menu shows no selection.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;


            // Rows start a third of the way down the title-safe area. With a safe-area centre X of
            // 640, each row's X is 640 * 0.4 = 256.
            Vector2 position = new Vector2(0, ScreenManager.Viewport.TitleSafeArea.Height / 3);

           spriteBatch.Begin();
            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                position.X = ScreenManager.Viewport.TitleSafeArea.Center.X * .4f;

                menuEntry.Draw(this, position, isSelected, gameTime);

                // Each entry advances by its own height, so rows of different heights stack
                // without overlap.
                position.Y += menuEntry.GetHeight(this);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
