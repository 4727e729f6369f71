/*
 * Lets shared Forms code close the app on Android: the assembly attribute registers this class for
 * ICloseApplication, and its method kills the current process.
 */
using System;
using Android.OS;
using IxroMex.ELRANIX;
using IxroMex.ELRANIX.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(CloseApplication_Droid))]
namespace IxroMex.ELRANIX.Droid
{
    public class CloseApplication_Droid : Java.Lang.Object, ICloseApplication
    {
        public void closeApplication()
        {
            Process.KillProcess(Process.MyPid());
        }
    }
}
