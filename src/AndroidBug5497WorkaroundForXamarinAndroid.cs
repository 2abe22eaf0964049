using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace ElteNex.Droid
{
    /// <summary>
    /// Android bug 5497: a full-screen activity is not resized for the soft keyboard. While active,
    /// this sets the activity's content to the window's visible height whenever the layout changes
    /// (the keyboard shows), and back to the full height when the keyboard hides or it is switched off.
    /// </summary>
    public class AndroidBug5497WorkaroundForXamarinAndroid
    {
        private readonly FrameLayout content;
        private bool isActive;

        public AndroidBug5497WorkaroundForXamarinAndroid(Activity activity)
        {
            content = (FrameLayout)activity.FindViewById(Android.Resource.Id.Content);
            content.ViewTreeObserver.GlobalLayout += (sender, e) =>
            {
                if (isActive)
                {
                    ResizeChildOfContent();
                }
            };
        }

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; ResizeChildOfContent(); }
        }

        private void ResizeChildOfContent()
        {
            // The child is looked up each time: a new main page replaces it.
            View child = content.GetChildAt(0);
            var visible = new Rect();
            content.GetWindowVisibleDisplayFrame(visible);
            int height = isActive ? visible.Bottom - visible.Top : ViewGroup.LayoutParams.MatchParent;
            if (child != null && child.LayoutParameters.Height != height)
            {
                child.LayoutParameters.Height = height;
                child.RequestLayout();
            }
        }
    }
}
