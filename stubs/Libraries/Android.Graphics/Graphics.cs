// Stand-in for the Android API (Mono.Android): colours, typefaces and drawables. Nothing is drawn;
// each object keeps what was set on it so the phone can show it.
namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public static Color Transparent => new Color(0);
        public static Color Rgb(int red, int green, int blue) => Argb(255, red, green, blue);
        public static Color Argb(int alpha, int red, int green, int blue) => new Color(alpha << 24 | (red & 255) << 16 | (green & 255) << 8 | (blue & 255));
        public int ToArgb() => argb;
        public override string ToString() => "#" + argb.ToString("X8");
    }

    public class Typeface : Java.Lang.Object
    {
        public string Name { get; private set; }
        /// <summary>Names the app's asset font; the phone draws no glyphs, so the file is not read.</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface { Name = path };
        public override string ToString() => Name;
    }

    public static class PorterDuff
    {
        public enum Mode { SrcIn = 5 }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public string ColorFilter { get; private set; }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { ColorFilter = color + " " + mode; }
        public override string ToString() => GetType().Name + (ColorFilter != null ? " filter " + ColorFilter : "");
    }

    public class GradientDrawable : Drawable
    {
        public int? Color { get; private set; }
        public void SetColor(int argb) { Color = argb; }
        public override string ToString() => "GradientDrawable" + (Color.HasValue ? " " + new Graphics.Color(Color.Value) : "");
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [System.Flags]
    public enum GravityFlags { NoGravity = 0, Center = 17 }

    /// <summary>A native view: it holds the values the renderers set, for the phone's show command.</summary>
    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context) { Context = context; }
        public Android.Content.Context Context { get; }
        public ViewStates Visibility { get; set; }
        public float ScaleY { get; set; } = 1;
        public Android.Graphics.Drawables.Drawable Background { get; private set; }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { Background = d; }

        public virtual string Describe() =>
            GetType().FullName + ": visibility " + Visibility + (Background != null ? ", background " + Background : "") + (ScaleY != 1 ? ", scaleY " + ScaleY : "");
    }
}

namespace Android.Widget
{
    using Android.Graphics;
    using Android.Views;

    public class TextView : View
    {
        public TextView(Android.Content.Context context) : base(context) { }
        public string Text { get; set; }
        public string Hint { get; set; }
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public bool AllCaps { get; private set; }
        public float TextSize { get; private set; }
        public Android.Util.ComplexUnitType TextSizeUnit { get; private set; }
        public Color? TextColor { get; private set; }
        public void SetAllCaps(bool allCaps) { AllCaps = allCaps; }
        /// <summary>
        /// The size is kept in the unit given, so SetTextSize(Sp, 14) leaves TextSize at 14, where
        /// Android converts the size to pixels and reports that.
        /// </summary>
        public void SetTextSize(Android.Util.ComplexUnitType unit, float size) { TextSizeUnit = unit; TextSize = size; }
        public void SetTextColor(Color color) { TextColor = color; }

        public override string Describe() =>
            base.Describe() + ", text \"" + (AllCaps ? Text?.ToUpperInvariant() : Text) + "\"" + (Hint != null ? ", hint \"" + Hint + "\"" : "")
            + (Typeface != null ? ", typeface " + Typeface : "") + (TextSize > 0 ? ", size " + TextSize + " " + TextSizeUnit : "")
            + (TextColor.HasValue ? ", colour " + TextColor : "") + (AllCaps ? ", all caps" : "") + (Gravity != 0 ? ", gravity " + Gravity : "");
    }

    public class EditText : TextView
    {
        public EditText(Android.Content.Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Android.Content.Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Android.Content.Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        public int Progress { get; set; }
        public Android.Graphics.Drawables.Drawable ProgressDrawable { get; set; } = new Android.Graphics.Drawables.Drawable();
        public Android.Content.Res.ColorStateList ProgressTintList { get; set; }

        public override string Describe() =>
            base.Describe() + (Indeterminate ? ", indeterminate" : ", progress " + Progress) + ", drawable " + ProgressDrawable
            + (ProgressTintList != null ? ", tint " + ProgressTintList : "");
    }
}
