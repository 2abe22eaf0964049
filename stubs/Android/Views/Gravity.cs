// Stand-in for Android's android.view.Gravity constants and WindowManager interface (Android platform, not available here).
using System;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags { Right = 5, CenterVertical = 16 }

    public interface IWindowManager
    {
    }
}
