/*
 * This is registered with the Forms DependencyService as the Android implementation of IOpenApp.
 * It opens another installed app by package name, or opens that package's store page through a
 * market URI. Every intent gets the NewTask flag and is started from the Forms context.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxroMex.ELRANIX;
using IxroMex.ELRANIX.Droid.Renderer;
using Xamarin.Forms;

[assembly: Dependency(typeof(OpenAppAndroid))]
namespace IxroMex.ELRANIX.Droid.Renderer
{
    [Activity(Label = "OpenAppAndroid")]
    public class OpenAppAndroid : Activity, IOpenApp
    {
        public OpenAppAndroid()
        {
            
        }

        public void OpenExternalApp(bool isVersionUpdate,string url,string appurl)
        {
            // This returns null when no launchable app with this package name is installed; here
            // url carries a package name, not a web address.
            var intent = global::Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(url);
            // A version update always goes to the store page, even when the app is already
            // installed.
            if (isVersionUpdate == true)
            {
                intent = new Intent(Intent.ActionView);
                intent.AddFlags(ActivityFlags.NewTask);
                intent.SetData(global::Android.Net.Uri.Parse("market://details?id=" + url));
                Forms.Context.StartActivity(intent);
            }
            else
            {
                if (intent != null)
                {
                    intent.AddFlags(ActivityFlags.NewTask);
                    Forms.Context.StartActivity(intent);
                }
                else
                {
                    // The app is not installed, so this falls back to the store page for the same
                    // package.
                    intent = new Intent(Intent.ActionView);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.SetData(global::Android.Net.Uri.Parse("market://details?id=" + url));
                    Forms.Context.StartActivity(intent);
                }
            }
        }
    }
}
