/*
 * Starts the Android app. MainActivity sets up Forms and its plugins, checks the device for
 * jailbreak or root, and passes the version, build number, platform name and that flag to the
 * shared App. It also ties Android lifecycle events to InactivityHandler, which keeps one shared
 * static timer: pausing or leaving the activity starts it, and resuming or any user touch disposes
 * it. If five minutes pass while the timer runs and a user is logged in, the token is cleared and
 * navigation is reset to the login page. MyActivity wires the same four events for a plain
 * Activity.
 */
using System;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using EntryCustomReturn.Forms.Plugin.Android;
using Android.Content.Res;
using Android.Views;
using IxroMex.ELRANIX.Droid.Renderer;
using System.Net.Http;
using Cryoprison;
using System.Net.Security;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using IxroMex.ELRANIX.Droid;
using Acr.UserDialogs;
using Environment = Cryoprison.Ex.Env;
using IxroMex.ELRANIX;

namespace IxroMex.ELRANIX.Droid
{
    [Activity(Label = "Staff HR Portal", Theme = "@style/MyTheme.AppTheme", MainLauncher = false, NoHistory = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
       
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            // Forms.Init has to run before the maps, gesture, entry and dialog plugins are set up,
            // and before LoadApplication builds the shared App.
            global::Xamarin.Forms.Forms.Init(this, bundle);
            Xamarin.FormsMaps.Init(this, bundle);
            // Sets the process-wide HTTPS check to accept a server certificate only when the
            // platform reports no policy errors; it replaces any callback set earlier, and a later
            // httpsValidation.Initialize call would replace this one.
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ScnViewGestures.Plugin.Forms.Droid.Renderers.ViewGesturesRenderer.Init();
            var ctx = ApplicationContext;
            // VersionName and VersionCode come from the installed package; the code is an int and
            // is passed on to App as text.
            var version = ctx.PackageManager.GetPackageInfo(ctx.PackageName, 0).VersionName;
            var build_number = ctx.PackageManager.GetPackageInfo(ctx.PackageName, 0).VersionCode;
            Xamarin.Forms.DependencyService.Register<OpenAppAndroid>();
            CustomReturnEntryRenderer.Init();
            ScnViewGestures.Plugin.Forms.Droid.Renderers.ViewGesturesRenderer.Init();
            UserDialogs.Init(this);
            bool isJailbroken = false;
            // When the detector library is not supported on this device, isJailbroken stays false
            // and the app starts as if no jailbreak were found.
            if (Factory.IsSupported)
            {
                Environment environment = Factory.CreateEnvironment();
                environment.Reporter.OnJailbreakReported = (id) =>
                {
                    System.Console.WriteLine("Jailbreak: " + (id ?? "<null>"));
                };

                environment.Reporter.OnExceptionReported = (message, exception) =>
                {
                    System.Console.WriteLine("Jailbreak Error: " + message);
                    System.Console.WriteLine(exception.ToString());
                };

                // The flag is passed as false, so the only use made of the detector here is
                // reading IsJailbroken.
                bool closeIfJailbroken = false;
                jailbreakDetector = global::Cryoprison.Factory.CreateJailbreakDetector(environment, closeIfJailbroken);

                isJailbroken = jailbreakDetector.IsJailbroken;
                
            };

            LoadApplication(new App(build_number.ToString(), version.ToString(), "android", isJailbroken));
        }

        /// <summary>
        /// Holds the detector created in OnCreate; it stays null when the library is unsupported.
        /// </summary>
        IJailbreakDetector jailbreakDetector;

        

        /// <summary>
        /// The timer is started before the base call here, while MyActivity starts it after; either
        /// way it runs only while the activity is out of the foreground.
        /// </summary>
        protected override void OnPause()
        {
            InactivityHandler.Start(this);
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            InactivityHandler.Stop();
        }

        protected override void OnUserLeaveHint()
        {
            base.OnUserLeaveHint();
            InactivityHandler.Start(this);
        }

        public override void OnUserInteraction()
        {
            // reset the inactivity timer
            base.OnUserInteraction();
            InactivityHandler.Stop();
        }

        /// <summary>
        /// Forwards permission results to Plugin.Permissions so its pending requests complete; the
        /// base method is not called.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        
    }

    public class MyActivity : Activity
    {
        protected override void OnPause()
        {
            // Start the inactivity timer
            base.OnPause();
            InactivityHandler.Start(this);
        }

        protected override void OnResume()
        {
            // Reset the inactivity timer
            base.OnResume();
            InactivityHandler.Stop();
        }

        protected override void OnUserLeaveHint()
        {
            // Start the inactivity timer
            base.OnUserLeaveHint();
            InactivityHandler.Start(this);
        }

        public override void OnUserInteraction()
        {
            // Reset the inactivity timer
            base.OnUserInteraction();
            InactivityHandler.Stop();
        }
    }

    public static class InactivityHandler
    {
        /// <summary>
        /// Shared by every activity that calls Start and Stop; null means no countdown is running,
        /// and Start creates the timer lazily.
        /// </summary>
        private static System.Timers.Timer inactivityTimer;

        public static void Start(Activity activity)
        {
            if (inactivityTimer == null)
            {
                inactivityTimer = new System.Timers.Timer();

                // Elapsed fires on a thread-pool thread, so the logout is moved onto the UI thread
                // before it touches App or navigation.
                inactivityTimer.Elapsed += (sender, e) =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            // If nobody is logged in, the tick does nothing; AutoReset is left at
                            // its default of true, so the timer keeps firing every five minutes
                            // until Stop disposes it.
                            if (App.IsUserLoggedIn == true)
                            {
                                App.clearToken();
                                App.Instance.clearNavigationAndGoToPage(new LoginPage());
                            }
                        });
                };
            }

            
            // 300000 ms is five minutes; setting Interval on a timer that is already running
            // restarts its countdown, so repeated Start calls push the logout back.
            inactivityTimer.Interval = 300000; 

            inactivityTimer.Enabled = true;
        }

        public static void Stop()
        {
           
            if (inactivityTimer == null)
            {
                return;
            }
        
            inactivityTimer.Interval = 300000;
            inactivityTimer.Stop();
            // Close disposes the timer and the field is cleared, so the next Start builds a new
            // timer with one Elapsed handler instead of adding a second handler to the old one.
            inactivityTimer.Close();
            inactivityTimer = null;
        }
    }
}
