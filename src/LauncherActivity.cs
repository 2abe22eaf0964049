using Android.App;
using Android.Content;
using Android.OS;

namespace ElteNex.Droid
{
    /// <summary>
    /// The launcher entry: starts MainActivity with this intent's extras and finishes.
    /// </summary>
    [Activity(MainLauncher = true)]
    public class LauncherActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            StartActivity(new Intent(this, typeof(MainActivity)).PutExtras(Intent.Extras ?? new Bundle()));
            Finish();
        }
    }
}
