// Stand-in for Acr.UserDialogs: the app keeps a MaskType setting and the Android head calls Init;
// no dialog of the library is ever shown (the app uses ActivityIndicator and DisplayAlert).
namespace Acr.UserDialogs
{
    public enum MaskType { Black, Gradient, Clear, None }

    public class UserDialogs
    {
        public static void Init(global::Android.App.Activity activity) { }
    }
}
