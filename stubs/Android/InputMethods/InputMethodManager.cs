// Stand-in for Android's android.view.inputmethod.InputMethodManager and the window manager service (Android platform, not available here).
using Android.OS;

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
    }

    public class InputMethodManager : Java.Lang.Object
    {
        // Only a view attached to the window (it has a token) can close the keyboard.
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            if (windowToken == null || !StandInDevice.KeyboardShown)
                return false;
            StandInDevice.KeyboardShown = false;
            return true;
        }
    }
}

namespace Android
{
    // The window service's class is not bound: it comes as a plain Java.Lang.Object, and only JavaCast gives
    // its IWindowManager (through the interface's invoker), as under Xamarin.Android.
    class WindowManagerImpl : Java.Lang.Object
    {
        internal sealed class Invoker : Java.Lang.Object, Views.IWindowManager
        {
        }
    }
}
