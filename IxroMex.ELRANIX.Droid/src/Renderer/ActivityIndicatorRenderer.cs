/*
 * Renders a Forms ActivityIndicator as an indeterminate Android ProgressBar. The bar is shown or
 * hidden from the element's IsRunning value, once when the element is attached and again each time
 * IsRunning changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.Content;
using Android.Views;
using Android.Widget;
using ProgressBar = Android.Widget.ProgressBar;

namespace IxroMex.ELRANIX.Droid.Renderer
{
    public class ActivityIndicatorRenderer : ViewRenderer<ActivityIndicator, ProgressBar>
    {
		public ActivityIndicatorRenderer ()
		{
			this.AutoPackage = false;
		}

		protected override ProgressBar CreateNativeControl ()
		{
			var progressBar = new ProgressBar (this.Context);
			progressBar.Indeterminate = true;

			return progressBar;
		}

		protected override void OnElementChanged (ElementChangedEventArgs<ActivityIndicator> e)
		{
			base.OnElementChanged (e);

			// The native bar is created only on the first attach; later element swaps reuse the
			// same control.
			if (this.Control == null) 
			{
				ProgressBar progressBar = CreateNativeControl ();

				this.SetNativeControl (progressBar);
			}
			this.UpdateVisibility ();
		}

		protected override void OnElementPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);

			if (e.PropertyName == ActivityIndicator.IsRunningProperty.PropertyName) 
			{
				this.UpdateVisibility ();
			}
		}

		private void UpdateVisibility()
		{
			// Property changes can arrive before a control exists or after detach, so both
			// references are checked first.
			if (this.Element == null || this.Control == null)
				return;

			// Invisible rather than Gone keeps the bar's layout space while it is stopped, so
			// surrounding views do not shift.
			this.Control.Visibility = this.Element.IsRunning ? ViewStates.Visible : ViewStates.Invisible;
		}
    }
}
