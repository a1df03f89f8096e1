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
        Center = 48, // CenterVertical + CenterHorizontal
        FillHorizontal = 12, // Left + Right
        FillVertical = 3, // Top + Bottom
        Fill = 15, // Left + Right + Top + Bottom
        TopLeft = 5, // Top + Left
        BottomCenter = 18 // Bottom + CenterHorizontal
    }
}
