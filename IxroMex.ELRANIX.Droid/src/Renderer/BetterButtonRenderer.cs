/*
 * Every Forms Button uses the stock button renderer, and the native control then gets a light font
 * loaded from the app assets and all-caps text.
 */
using Android.Graphics;
using IxroMex.ELRANIX;
using IxroMex.ELRANIX.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Button), typeof(BetterButtonRenderer))]
namespace IxroMex.ELRANIX.Droid.Renderer
{
    public class BetterButtonRenderer : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // This runs on attach and on detach alike, so the font and caps are applied again
            // whenever the element is swapped.
            if (e.OldElement != null || e.NewElement != null)
            {
                var font = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "HelveticaNeueLight.ttf");
                Control.Typeface = font;
                Control.SetAllCaps(true);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }
    }
}
