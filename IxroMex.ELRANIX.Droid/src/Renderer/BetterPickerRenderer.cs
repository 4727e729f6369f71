/*
 * Restyles every Forms Picker on Android. The native field gets a transparent background, a fixed
 * text colour, 12 dip text and a light font from the assets. Its text is centred only when the
 * picker's StyleId is centrePicker.
 */
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using IxroMex.ELRANIX;
using IxroMex.ELRANIX.Droid.Renderer;

[assembly: ExportRenderer(typeof(Picker), typeof(BetterPickerRenderer))]
namespace IxroMex.ELRANIX.Droid.Renderer
{
    public class BetterPickerRenderer : PickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // The element can be null during detach, which is why StyleId is read behind a null
            // check.
            Picker control = this.Element;

            if (Control != null)
            {
                Android.Graphics.Drawables.GradientDrawable gd = new Android.Graphics.Drawables.GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent.ToArgb());
                Control.SetBackgroundDrawable(gd);
                // Any other StyleId, or none, leaves the gravity the base renderer chose.
                if (control != null && control.StyleId == "centrePicker")
                {
					Control.Gravity = Android.Views.GravityFlags.Center;
                }
                Control.SetTextColor(Android.Graphics.Color.Rgb(0, 87, 184));
            }
            if (e.OldElement != null || e.NewElement != null)
            {
                Control.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);
                var font = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "HelveticaNeueLight.ttf");
                Control.Typeface = font;
            }
        }
    }
}
