/*
 * Restyles every Forms DatePicker on Android. After the stock renderer builds the native field,
 * the field gets a transparent background, a fixed text colour, 12 dip text and a light asset
 * font. Pickers whose StyleId is centrePicker also get centred text.
 */
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using IxroMex.ELRANIX;
using IxroMex.ELRANIX.Droid.Renderer;

[assembly: ExportRenderer(typeof(DatePicker), typeof(BetterDatePickerRenderer))]
namespace IxroMex.ELRANIX.Droid.Renderer
{
    public class BetterDatePickerRenderer : DatePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

			// This is the Forms element, read here only for its StyleId, and it can be null when
			// the renderer is detached.
			DatePicker control = this.Element;

            if (Control != null)
            {
                Android.Graphics.Drawables.GradientDrawable gd = new Android.Graphics.Drawables.GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent.ToArgb());
                Control.SetBackgroundDrawable(gd);
				// Only an exact StyleId of centrePicker centres the text.
				if(control != null && control.StyleId == "centrePicker")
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
