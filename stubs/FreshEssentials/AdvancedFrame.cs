// Stand-in for FreshEssentials' AdvancedFrame: a Frame whose rounding is chosen per corner.
// Xamarin.Forms 5 rounds a Frame's corners uniformly, so Corners is kept for the renderer to read.
using System;
using Xamarin.Forms;

namespace FreshEssentials
{
    /// <summary>The corners to round. The app writes some values in lower case, so both spellings exist.</summary>
    [Flags]
    public enum RoundedCorners
    {
        None = 0, none = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 4,
        BottomRight = 8,
        Top = TopLeft | TopRight, top = Top,
        Left = TopLeft | BottomLeft,
        Right = TopRight | BottomRight,
        All = Top | BottomLeft | BottomRight, all = All,
    }

    public class AdvancedFrame : Frame
    {
        public static readonly BindableProperty CornersProperty =
            BindableProperty.Create(nameof(Corners), typeof(RoundedCorners), typeof(AdvancedFrame), RoundedCorners.All);

        public AdvancedFrame()
        {
            BackgroundColor = Color.Transparent;
            HasShadow = false;
            Padding = 0;
        }

        public RoundedCorners Corners
        {
            get => (RoundedCorners)GetValue(CornersProperty);
            set => SetValue(CornersProperty, value);
        }
    }
}
