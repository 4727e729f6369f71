/*
 * Restyles every Forms Entry on Android. The native field gets a transparent background, 12 dip
 * text and a light asset font, while its text colour stays as the base renderer set it.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using IxroMex.ELRANIX;
using IxroMex.ELRANIX.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(BetterEntryRenderer))]
namespace IxroMex.ELRANIX.Droid.Renderer
{
    public class BetterEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent.ToArgb());
                Control.SetBackgroundDrawable(gd);
            }
            // This block also runs when only an old element is present during detach, so the
            // styling is applied on every element change.
            if (e.OldElement != null || e.NewElement != null)
            {
                Control.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);
                var font = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "HelveticaNeueLight.ttf");
                Control.Typeface = font;
            }
        }
    }
}
