// Stand-in for Plugin.CurrentActivity's CrossCurrentActivity (an Android-only plugin, not available here).
using Android.App;
using Android.Content;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; set; }

        public Context AppContext => Activity.ApplicationContext;
    }
}
