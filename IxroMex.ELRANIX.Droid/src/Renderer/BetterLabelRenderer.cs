using Android.Graphics;
using IxroMex.ELRANIX;
using IxroMex.ELRANIX.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Label), typeof(BetterLabelRenderer))]
namespace IxroMex.ELRANIX.Droid.Renderer
{
    public class BetterLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            var label = Element;

            // Only exact matches pick a font, so Bold combined with Italic matches no branch and
            // keeps the typeface the base renderer set. A detach (no new element) picks none.
            if (e.NewElement != null)
            {
                // Each font file must ship under Assets, because CreateFromAsset throws if the
                // name is not found.
                if (label.FontAttributes == FontAttributes.Bold)
                {
                    var bold = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "HelveticaNeueBold.ttf");
                    Control.Typeface = bold;
                }
                if (label.FontAttributes == FontAttributes.Italic)
                {
                    var italics = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "HelveticaNeueItalic.ttf");
                    Control.Typeface = italics;
                }
                if (label.FontAttributes == FontAttributes.None)
                {
                    var light = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "HelveticaNeueLight.ttf");
                    Control.Typeface = light;
                }
            }
        }
    }
}
