using Android.App;

namespace ElteNex.Droid
{
    // Interim: waits for the stand-ins' ViewTreeObserver / GetWindowVisibleDisplayFrame.
    public class AndroidBug5497WorkaroundForXamarinAndroid
    {
        public AndroidBug5497WorkaroundForXamarinAndroid(Activity activity)
        {
        }

        public bool IsActive { get; set; }
    }
}
