// Stand-in for Plugin.Permissions: the Android head forwards permission results to it. Nothing in
// the app requests a permission, so there is never a pending request to complete.
namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults) { }
    }
}
