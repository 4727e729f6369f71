/*
 * Restyles every Forms Editor on Android by giving the native text box a transparent background, a
 * fixed text colour, 12 dip text and a light font loaded from the app assets.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using IxroMex.ELRANIX;
using IxroMex.ELRANIX.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Editor), typeof(BetterEditorRenderer))]
namespace IxroMex.ELRANIX.Droid.Renderer
{
    public class BetterEditorRenderer : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // A plain transparent GradientDrawable replaces the platform's default background.
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent.ToArgb());
                Control.SetBackgroundDrawable(gd);
                Control.SetTextColor(Android.Graphics.Color.Rgb(0, 87, 184));
            }
            if (e.OldElement != null || e.NewElement != null)
            {
                // Dip units keep the size density-independent, so 12 looks the same on all
                // screens.
                Control.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);
                var font = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "HelveticaNeueLight.ttf");
                Control.Typeface = font;
            }
        }
    }
}
