// Stand-in for Xamarin.Forms' Android FormsAppCompatActivity (Xamarin.Forms.Platform.Android, not available here).
using Android.App;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    // Shows the application's main page: its renderers as the content view, laid out at the screen's size in Forms units.
    public class FormsAppCompatActivity : Activity
    {
        Application application;
        AView root;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage)) ShowMainPage();
            };
            ShowMainPage();
        }

        void ShowMainPage()
        {
            root?.Dispose();
            var page = application.MainPage;
            root = page == null ? null : Platform.CreateRenderer(page, this);
            var metrics = Resources.DisplayMetrics;
            page?.Layout(new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density));
            SetContentView(root);
        }
    }
}
