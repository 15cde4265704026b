using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SafeArea
{
    /// <summary>
    /// Horizontal flags use the low nibble and vertical the high nibble. Left and Top are 0, the
    /// default when no flag is set.
    /// </summary>
    [Flags]
    public enum Alignment
    {
        Left = 0x00,
        Right = 0x01,
        HorizontalCenter = 0x02,
        Top = 0x00,
        Bottom = 0x10,
        VerticalCenter = 0x20
    }

    public class AlignedSpriteBatch : SpriteBatch
    {
        public AlignedSpriteBatch(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        { }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, Alignment alignment)
        {
            // Right takes priority if both horizontal flags are set, and the same applies to
            // Bottom below.
            if ((alignment & Alignment.Right) != 0)
                position.X -= spriteFont.MeasureString(text).X;
            else if ((alignment & Alignment.HorizontalCenter) != 0)
                position.X -= spriteFont.MeasureString(text).X / 2;

            // Vertical offsets use LineSpacing, so multi-line text aligns by its first line only.
            if ((alignment & Alignment.Bottom) != 0)
                position.Y -= spriteFont.LineSpacing;
            else if ((alignment & Alignment.VerticalCenter) != 0)
                position.Y -= spriteFont.LineSpacing / 2;

            DrawString(spriteFont, text, position, color);
        }
    }
}
