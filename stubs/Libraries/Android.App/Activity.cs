// Stand-in for the Android API (Mono.Android): activities, the application context and the
// attributes that declare them. Nothing is drawn; the text-mode phone (Phone/) runs the lifecycle.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : ContextWrapper
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnUserLeaveHint() { }
        public virtual void OnUserInteraction() { }
        public virtual void OnBackPressed() { Phone.Phone.Current?.MoveTaskToBack(this); }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void Finish() { IsFinishing = true; }

        // The phone drives the lifecycle through these, as Android's activity thread does.
        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformUserLeaveHint() => OnUserLeaveHint();
    }

    public class Application : ContextWrapper
    {
        /// <summary>The application context of the app the phone runs.</summary>
        public static Context Context => Phone.Phone.Current?.AppContext;
    }
}
