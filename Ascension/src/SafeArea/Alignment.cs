/*
 * Placement flags that combine one horizontal choice with one vertical choice, for example Bottom
 * | Right.
 */
using System;
using Microsoft.Xna.Framework;

namespace SafeArea
{
    [Flags]
    public enum Alignment
    {
        /// <summary>
        /// Left and Top are both zero, so they mean that no horizontal or vertical bit is set and
        /// cannot be tested with HasFlag.
        /// </summary>
        Left = 0,
        Right = 1,
        HorizontalCenter = 2,

        Top = 0,
        Bottom = 4,
        VerticalCenter = 8,

        TopLeft = Top | Left,
        TopRight = Top | Right,
        TopCenter = Top | HorizontalCenter,

        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right,
        BottomCenter = Bottom | HorizontalCenter,
        
        CenterLeft = VerticalCenter | Left,
        CenterRight = VerticalCenter | Right,
        Center = VerticalCenter | HorizontalCenter
    }
}
