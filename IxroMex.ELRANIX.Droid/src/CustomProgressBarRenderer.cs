/*
 * Replaces the Android renderer for every Forms ProgressBar, so each bar is drawn green and
 * thicker.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Graphics;
using Android.Content.Res;
using IxroMex.ELRANIX.Droid;

[assembly: ExportRenderer(typeof(ProgressBar), typeof(CustomProgressBarRenderer))]

namespace IxroMex.ELRANIX.Droid
{
        public class CustomProgressBarRenderer : ProgressBarRenderer
        {
            protected override void OnElementChanged(ElementChangedEventArgs<ProgressBar> e)
            {
                base.OnElementChanged(e);
                Control.ProgressDrawable.SetColorFilter(Xamarin.Forms.Color.Green.ToAndroid(), PorterDuff.Mode.SrcIn);
                Control.ProgressTintList = ColorStateList.ValueOf(Xamarin.Forms.Color.Green.ToAndroid());
                // ScaleY stretches the view tenfold around its vertical centre, so the thin bar
                // draws ten times as thick without changing its layout height.
                Control.ScaleY = 10;
            }
        }
    
}
