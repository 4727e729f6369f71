using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Puts a font size on a label and measures how tall its text gets in the given width.
    /// Note the label keeps the font size that was measured last.
    /// </summary>
    public struct FontCalc
    {
        public FontCalc(Label label, double fontSize, double containerWidth)
        {
            FontSize = fontSize;
            label.FontSize = fontSize;
            TextHeight = label.Measure(containerWidth, double.PositiveInfinity).Request.Height;
        }

        public double FontSize { get; private set; }

        public double TextHeight { get; private set; }
    }
}
