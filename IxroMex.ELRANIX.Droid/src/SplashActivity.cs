using Android.App;
using Android.OS;

namespace IxroMex.ELRANIX.Droid
{
    /// <summary>
    /// The launcher: it only starts MainActivity and leaves no history of its own.
    /// </summary>
    [Activity(Label = "Staff HR Portal", Theme = "@style/MyTheme.AppTheme", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
        }
    }
}
