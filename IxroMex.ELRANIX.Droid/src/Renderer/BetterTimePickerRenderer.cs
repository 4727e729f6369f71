/*
 * Restyles every Forms TimePicker on Android the same way as the date and option pickers. The
 * native field gets a transparent background, a fixed text colour, 12 dip text and a light asset
 * font. The text is centred when StyleId equals centrePicker.
 */
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using IxroMex.ELRANIX;
using IxroMex.ELRANIX.Droid.Renderer;

[assembly: ExportRenderer(typeof(TimePicker), typeof(BetterTimePickerRenderer))]
namespace IxroMex.ELRANIX.Droid.Renderer
{
    public class BetterTimePickerRenderer : TimePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

			// The current Forms element may be null on detach, so it is checked before its StyleId
			// is read.
			TimePicker control = this.Element;

            if (Control != null)
            {
                Android.Graphics.Drawables.GradientDrawable gd = new Android.Graphics.Drawables.GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent.ToArgb());
                Control.SetBackgroundDrawable(gd);
                // A case-sensitive match on centrePicker is required; other values keep the
                // default gravity.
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
