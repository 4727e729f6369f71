// Stand-in for the Android API (Mono.Android): contexts, intents, package info and resources.
using System;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Phone.Phone.Current?.AppContext ?? this;
        public virtual PackageManager PackageManager => new PackageManager();
        public virtual string PackageName => Phone.Phone.Current?.PackageName;
        public virtual AssetManager Assets => new AssetManager();

        /// <summary>Starts another activity of this app, or hands an intent to the phone.</summary>
        public virtual void StartActivity(Intent intent) => Phone.Phone.Current.StartActivity(intent);
        public virtual void StartActivity(Type activityType) => Phone.Phone.Current.StartActivity(new Intent(this, activityType));
    }

    public class ContextWrapper : Context { }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";

        public Intent(string action) { Action = action; }
        /// <summary>
        /// The context argument is not read, and Component holds the Type itself, where Android
        /// builds a ComponentName from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Type Component { get; }
        public string Package { get; set; }
        public ActivityFlags Flags { get; private set; }
        public Android.Net.Uri Data { get; private set; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }

        public override string ToString() =>
            "Intent { " + (Action != null ? "act=" + Action + " " : "") + (Data != null ? "dat=" + Data + " " : "")
            + (Package != null ? "pkg=" + Package + " " : "") + (Component != null ? "cmp=" + Component.Name + " " : "")
            + (Flags != 0 ? "flg=0x" + ((int)Flags).ToString("x") + " " : "") + "}";
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    public enum Permission { Denied = -1, Granted = 0 }
    [Flags]
    public enum PackageInfoFlags { None = 0 }

    public class PackageInfo
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class PackageManager
    {
        /// <summary>Answers for the app's own package; the phone has no other app installed.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var phone = Phone.Phone.Current;
            if (phone == null || packageName != phone.PackageName)
                throw new NameNotFoundException(packageName);
            var v = phone.AppVersion;
            // Both versions come from the app assembly's version, where Android reads them from
            // the manifest; an undefined build number (-1) is clamped to 0, so version 1.2 gives
            // "1.2.0" and version code 0.
            return new PackageInfo { PackageName = packageName, VersionName = v.Major + "." + v.Minor + "." + Math.Max(v.Build, 0), VersionCode = Math.Max(v.Build, 0) };
        }

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            var phone = Phone.Phone.Current;
            return phone != null && packageName == phone.PackageName ? new Intent(Intent.ActionMain) { Package = packageName } : null;
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager { }

    public class ColorStateList : Java.Lang.Object
    {
        public Android.Graphics.Color DefaultColor { get; private set; }
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList { DefaultColor = color };
        public override string ToString() => DefaultColor.ToString();
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}
