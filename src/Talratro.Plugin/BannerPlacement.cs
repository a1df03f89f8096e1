/*
 * Bit flags for where a banner sits on screen, so single edges combine into named layouts.
 */
using System;

namespace Talratro
{
    [Flags]
    public enum BannerPlacement
    {
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
        CenterHorizontal = 16,
        CenterVertical = 32,
        /// <summary>
        /// Center is 16|32 = 48, and Fill is 1|2|4|8 = 15.
        /// </summary>
        Center = CenterVertical | CenterHorizontal,
        FillHorizontal = Left | Right,
        FillVertical = Top | Bottom,
        Fill = Left | Right | Top | Bottom,
        TopLeft = Top | Left,
        BottomCenter = Bottom | CenterHorizontal
    }
}
