// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init, the
// Forms activity and the renderer bases. Renderers get stand-in native controls from Android.Widget;
// the text-mode phone (Phone/) creates them for the views it shows.
using System;
using System.ComponentModel;
using System.Globalization;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity that called Init.</summary>
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            var phone = Phone.Phone.Current;
            Context = activity;
            Device.PlatformServices = new Phone.PhonePlatformServices(phone);
            Device.Info = new Phone.PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Phone.PhoneSystemResources>();
            DependencyService.Register<IDeserializer, Phone.PhoneProperties>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin
{
    public static class FormsMaps
    {
        /// <summary>
        /// This body is empty, unlike Xamarin.Forms.Maps, whose Init sets up the Android map and
        /// geocoding services.
        /// </summary>
        public static void Init(Android.App.Activity activity, Bundle bundle) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    using global::Android.Widget;
    using AView = global::Android.Views.View;

    /// <summary>
    /// This class derives from Activity rather than from AppCompatActivity, as the Xamarin.Forms
    /// class does.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        bool paused;

        /// <summary>Makes the app current, starts it and shows its main page on the phone.</summary>
        protected void LoadApplication(Application application)
        {
            this.application = application;
            Phone.Phone.Current.ShowApplication(application);
            application.SendStart();
        }

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (!paused) return;
            paused = false;
            application?.SendResume();
        }

        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            global::Android.Graphics.Color.Argb((int)(color.A * 255), (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));
    }

    /// <summary>
    /// Unlike in Xamarin.Forms, where the renderer is itself added to the native layout, the
    /// renderer here is not an Android view; only Control is a native view.
    /// </summary>
    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : View where TNativeView : AView
    {
        readonly Context context;

        protected ViewRenderer() { }
        protected ViewRenderer(Context context) { this.context = context; }

        public Context Context => context ?? Forms.Context;
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        protected bool AutoPackage { get; set; } = true;

        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => Control;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= ElementPropertyChanged;
            Element = (TView)element;
            Element.PropertyChanged += ElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        void ElementPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        protected virtual TNativeView CreateNativeControl() => (TNativeView)Activator.CreateInstance(typeof(TNativeView), Context);

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            UpdateNativeControl();
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (AutoPackage && Control == null) SetNativeControl(CreateNativeControl());
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Control != null) UpdateNativeControl();
        }

        /// <summary>Copies what the native control shows from the Forms element.</summary>
        protected virtual void UpdateNativeControl()
        {
            if (Control != null && Element != null) Control.Visibility = Element.IsVisible ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        protected override void UpdateNativeControl()
        {
            base.UpdateNativeControl();
            Control.Text = Element.FormattedText?.ToString() ?? Element.Text;
        }
    }

    public class ButtonRenderer : ViewRenderer<Xamarin.Forms.Button, global::Android.Widget.Button>
    {
        protected override void UpdateNativeControl()
        {
            base.UpdateNativeControl();
            Control.Text = Element.Text;
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        protected override void UpdateNativeControl()
        {
            base.UpdateNativeControl();
            Control.Text = Element.Text;
            Control.Hint = Element.Placeholder;
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, EditText>
    {
        protected override void UpdateNativeControl()
        {
            base.UpdateNativeControl();
            Control.Text = Element.Text;
            Control.Hint = Element.Placeholder;
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        protected override void UpdateNativeControl()
        {
            base.UpdateNativeControl();
            Control.Text = Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : null;
            Control.Hint = Element.Title;
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        protected override void UpdateNativeControl()
        {
            base.UpdateNativeControl();
            Control.Text = Element.Date.ToString(string.IsNullOrEmpty(Element.Format) ? "d" : Element.Format, CultureInfo.CurrentCulture);
        }
    }

    public class TimePickerRenderer : ViewRenderer<TimePicker, EditText>
    {
        protected override void UpdateNativeControl()
        {
            base.UpdateNativeControl();
            Control.Text = DateTime.Today.Add(Element.Time).ToString(string.IsNullOrEmpty(Element.Format) ? "t" : Element.Format, CultureInfo.CurrentCulture);
        }
    }

    public class ProgressBarRenderer : ViewRenderer<Xamarin.Forms.ProgressBar, global::Android.Widget.ProgressBar>
    {
        protected override void UpdateNativeControl()
        {
            base.UpdateNativeControl();
            Control.Progress = (int)(Element.Progress * 10000);
        }
    }
}
