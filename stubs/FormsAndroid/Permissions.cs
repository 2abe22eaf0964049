// Stand-in for Plugin.Permissions' PermissionsImplementation (an Android-only plugin, not available here).
using Android.Content.PM;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        // The plugin answers its own pending requests here; the app never asks through it, so none is ever pending.
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
