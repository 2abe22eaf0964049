// Stand-in for Android's android.view.ViewTreeObserver (Android platform, not available here).
using System;

namespace Android.Views
{
    // GlobalLayout is raised each time the tree's root has been laid out.
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;

        internal void DispatchGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
    }
}
