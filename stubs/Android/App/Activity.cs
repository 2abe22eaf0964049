// Stand-in for Android's android.app.Activity and Application (Android platform, not available here).
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public class Activity : ContextWrapper
    {
        ScreenOrientation requestedOrientation = ScreenOrientation.Unspecified;

        public Activity() : base(null) { }

        public Intent Intent { get; set; }

        FrameLayout content;

        // The window's content frame (android.R.id.content) that holds the view set by SetContentView.
        internal FrameLayout ContentView => content ?? (content = new FrameLayout(this) { Id = Android.Resource.Id.Content });

        // Where a result goes: the activity that started this one for a result, and its request code.
        internal Activity Caller;
        internal int RequestCode = -1;
        internal int State;
        internal bool IsFinishing;

        public ScreenOrientation RequestedOrientation
        {
            get => requestedOrientation;
            set
            {
                requestedOrientation = value;
                if (value != ScreenOrientation.Unspecified && (value == ScreenOrientation.Landscape) != (StandInDevice.ScreenWidth > StandInDevice.ScreenHeight))
                    StandInDevice.SwapScreen();
            }
        }

        public View CurrentFocus => Focused(ContentView);

        static View Focused(View v)
        {
            if (v.IsFocused)
                return v;
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                {
                    var f = Focused(g.GetChildAt(i));
                    if (f != null)
                        return f;
                }
            return null;
        }

        public virtual void SetContentView(View view)
        {
            ContentView.RemoveAllViews();
            ContentView.AddView(view);
        }

        public View FindViewById(int id) => ContentView.FindViewById<View>(id);

        /// <summary>
        /// These lifecycle bodies are empty here; Android's do work and throw
        /// SuperNotCalledException when an override skips the base call, which is never checked
        /// here.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public virtual void OnBackPressed() => Finish();

        internal void Create(Bundle b) => OnCreate(b);
        internal void Start() => OnStart();
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();
        internal void ActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public override void StartActivity(Intent intent) => StandInDevice.StartFrom(this, intent, -1);

        public void StartActivityForResult(Intent intent, int requestCode) => StandInDevice.StartFrom(this, intent, requestCode);

        public void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                StandInDevice.Post(() => StandInDevice.Finished(this));
            }
        }
    }

    public class Application : ContextWrapper
    {
        public Application() : base(null) { }

        public static Context Context => StandInDevice.App;
    }
}
