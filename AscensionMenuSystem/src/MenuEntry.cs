using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Ascension.MenuSystem
{
    /// <summary>
    /// Helper class represents a single entry in a MenuSystem. By default this
    /// class draws the entry's text string, but it can be subclassed to change the
    /// appearance and/or behavior of menu entries.
    /// </summary>
    internal class MenuEntry
    {
        #region properties
        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Gets the tag of this menu entry.
        /// </summary>
        public string Tag
        {
            get { return tag; }
            protected set { }
        }

        /// <summary>
        /// Tells if the entry is selectable
        /// </summary>
        public bool IsSelectable
        {
            get { return isSelectable; }
            protected set { }
        }

        #endregion

        #region fields
        float selectionFade;
        string text;
        string tag;
        #endregion

        #region properties
        public event EventHandler<PlayerIndexEventArgs> Selected;

        private bool isSelectable = true;
        #endregion
        #region initialization
        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text, string tag)
        {
            this.text = text;
            this.tag = tag;
        }
        #endregion
        #region handle input, update and draw
        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // No handler may be attached, so raising the event without this check would throw.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }
      
        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // fetch gamercard if we are buying an item
            if (Tag == "Buy")
            {
                // An entry starts as unselectable until a signed-in gamer on the active player
                // allows content purchases. If no gamer matches, it stays unselectable.
                isSelectable = false; // assume so
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == screen.ScreenManager.activePlayer)
                    {
                        // As a side effect, this records the matching gamer as the manager's
                        // active gamer on every update.
                        screen.ScreenManager.activeGamer = gamer;
                        isSelectable = gamer.Privileges.AllowPurchaseContent;
                        break;
                    }
                }
            }

            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // At 4 units per second, a full fade takes 0.25 s. At 60 fps that is about 0.067 per
            // frame, or roughly 15 frames. The value stays within 0 to 1.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }
        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            // Draw the selected entry in yellow, otherwise white.
            Color color = isSelected ? Color.Yellow : Color.White;
            float scale = 1.0f;
            // Modify the alpha to fade text out during transitions.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Draw text, centered on the middle of each line.
            MenuSystemManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = isSelected ? screenManager.SelectFont : screenManager.Font;

            // Half the line spacing as origin makes the position the vertical centre of the line.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);
            // Opaque gray replaces both the selection colour and the transition alpha, so
            // unselectable entries do not fade with the screen.
            if (!isSelectable)
                color = Color.Gray;

            spriteBatch.DrawString(font, text, position, color,
                                    0, origin, scale, SpriteEffects.None, 0);

        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // Always uses the normal font's spacing, even for a selected entry drawn with
            // SelectFont.
            return screen.ScreenManager.Font.LineSpacing;
        }

        #endregion
    }
}
