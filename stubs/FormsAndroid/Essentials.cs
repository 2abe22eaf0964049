// Stand-in for the Android-only members of Xamarin.Essentials' Platform (Xamarin.Essentials for Android, not available here).
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        // Essentials keeps the activity for its calls that need one; the app makes none of those.
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        // Essentials answers its own pending permission requests here; the app never asks through it, so none is ever pending.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
