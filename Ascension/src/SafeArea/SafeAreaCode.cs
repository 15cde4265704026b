/*
 * Adds a SpriteBatch overload that shifts a string's anchor point from its Alignment flags, then
 * draws through the ordinary DrawString.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SafeArea
{
    public class AlignedSpriteBatch : SpriteBatch
    {
        public AlignedSpriteBatch(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        { }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, Alignment alignment)
        {
            // Right wins over HorizontalCenter when both are set, moving X left by the full
            // measured width rather than half.
            if ((alignment & Alignment.Right) != 0)
                position.X -= spriteFont.MeasureString(text).X;
            else if ((alignment & Alignment.HorizontalCenter) != 0)
                position.X -= spriteFont.MeasureString(text).X / 2;

            // Vertical offsets use one line height, not the measured text height; LineSpacing is
            // an integer, so 25 centres by 12.
            if ((alignment & Alignment.Bottom) != 0)
                position.Y -= spriteFont.LineSpacing;
            else if ((alignment & Alignment.VerticalCenter) != 0)
                position.Y -= spriteFont.LineSpacing / 2;

            DrawString(spriteFont, text, position, color);
        }
    }
}
