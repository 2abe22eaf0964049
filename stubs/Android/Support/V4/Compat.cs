// Stand-in for the Android support library's ContextCompat and ActivityCompat (Android.Support.V4, not available here).
using Android.Content.PM;

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Android.Content.Context context, string permission) => StandInDevice.Check(permission);
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            StandInDevice.RequestPermissions(activity, permissions, requestCode);
    }
}
