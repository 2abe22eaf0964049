// Stand-in for an Android device: its settings, main loop, activities, broadcasts, permissions, keyboard and screen (Android platform, not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;

namespace Android
{
    public static class StandInDevice
    {
        public static int ScreenWidth, ScreenHeight;
        public static float Density;
        public static string Locale;
        public static int SdkInt;
        public static string ExternalStorageDirectory;
        public static bool PermissionAnswer;
        public static string PickedFile;
        public static int KeyboardHeight;

        public static Assembly AppAssembly { get; private set; }
        public static string AppFolder => System.IO.Path.GetDirectoryName(AppAssembly.Location);
        public static AlertDialog LastDialog { get; internal set; }
        public static bool KeyboardShown { get; set; }
        public static long UptimeMillis { get; private set; }

        internal static Application App;
        static readonly Device device = new Device();
        static readonly List<Activity> activities = new List<Activity>();
        static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly HashSet<string> granted = new HashSet<string>();

        // Granted permissions outlive the process, as on Android; Reset forgets them.
        static string GrantsFile => System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "device", "granted-permissions");

        static StandInDevice()
        {
            var kept = File.Exists(GrantsFile) ? File.ReadAllLines(GrantsFile) : new string[0];
            Reset();
            foreach (var p in kept)
                Grant(p);
        }

        static void Grant(string permission)
        {
            if (!granted.Add(permission))
                return;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(GrantsFile));
            File.WriteAllLines(GrantsFile, granted);
        }

        public static void Reset()
        {
            ScreenWidth = 1080; ScreenHeight = 1920; Density = 3f; Locale = "en_US"; SdkInt = 28;
            ExternalStorageDirectory = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "sdcard");
            PermissionAnswer = true; PickedFile = null; KeyboardHeight = 600;
            lock (gate) { queue.Clear(); pendingAsync = 0; }
            activities.Clear(); receivers.Clear(); granted.Clear();
            if (File.Exists(GrantsFile)) File.Delete(GrantsFile);
            LastDialog = null; KeyboardShown = false; downTime = 0;
            App = new Application { BaseContext = device };
            DataWedge.Reset();
        }

        // ---- activities ----

        public static Activity CurrentActivity => activities.LastOrDefault(a => a.State == 3);

        public static Activity Launch(Assembly app, IDictionary<string, string> extras = null)
        {
            AppAssembly = app;
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            foreach (var e in extras ?? new Dictionary<string, string>())
                intent.PutExtra(e.Key, e.Value);
            Start(app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true), intent);
            return CurrentActivity;
        }

        public static Activity Start(Type activityType, Intent intent = null)
        {
            AppAssembly = AppAssembly ?? activityType.Assembly;
            Activity started = null;
            Post(() => started = Open(activityType, intent ?? new Intent(), null, -1));
            RunPending();
            return started;
        }

        public static void Pause() { MoveTo(CurrentActivity, 2); RunPending(); }

        public static void Resume() { MoveTo(activities.Last(), 3); RunPending(); }

        // A physical rotation of the device; an activity that locked its orientation keeps it.
        public static void Rotate()
        {
            if (activities.LastOrDefault()?.RequestedOrientation is ScreenOrientation o && o != ScreenOrientation.Unspecified)
                return;
            // Only the screen size is swapped; Android would also destroy and recreate the
            // activity for the configuration change, unless the activity handles that change
            // itself.
            SwapScreen();
        }

        internal static void SwapScreen() => (ScreenWidth, ScreenHeight) = (ScreenHeight, ScreenWidth);

        // Android's lifecycle as states: 0 destroyed, 1 created/stopped, 2 started/paused, 3 resumed.
        static void MoveTo(Activity a, int target)
        {
            for (; a.State < target; a.State++)
                if (a.State == 1) a.Start(); else a.Resume();
            for (; a.State > target; a.State--)
                if (a.State == 3) a.Pause(); else if (a.State == 2) a.Stop(); else a.Destroy();
        }

        static Activity Open(Type type, Intent intent, Activity caller, int requestCode)
        {
            var below = activities.LastOrDefault();
            if (below != null)
                MoveTo(below, 2);
            var a = (Activity)Activator.CreateInstance(type);
            a.BaseContext = device;
            a.Intent = intent;
            a.Caller = caller;
            a.RequestCode = requestCode;
            activities.Add(a);
            a.State = 1;
            a.Create(null);
            if (!a.IsFinishing)
                MoveTo(a, 3);
            if (below != null)
                MoveTo(below, 1);
            return a;
        }

        internal static void StartFrom(Activity from, Intent intent, int requestCode)
        {
            if (intent.Component != null)
            {
                Post(() => Open(intent.Component, intent, requestCode >= 0 ? from : null, requestCode));
                return;
            }
            // An implicit intent (ACTION_GET_CONTENT or its chooser): the system picker covers the activity and
            // returns the picked file, or nothing when the user backs out; the result comes just before OnResume.
            Post(() =>
            {
                MoveTo(from, 1);
                MoveTo(from, 2);
                if (requestCode >= 0)
                {
                    var data = PickedFile == null ? null : new Intent { Data = Android.Net.Uri.Parse(PickedFile) };
                    from.ActivityResult(requestCode, data == null ? Result.Canceled : Result.Ok, data);
                }
                MoveTo(from, 3);
            });
        }

        internal static void Finished(Activity a)
        {
            if (!activities.Contains(a))
                return;
            var wasTop = activities.Last() == a;
            MoveTo(a, Math.Min(a.State, 2));
            activities.Remove(a);
            var next = wasTop ? activities.LastOrDefault() : null;
            if (next != null)
                MoveTo(next, 2);
            if (a.RequestCode >= 0 && activities.Contains(a.Caller))
                a.Caller.ActivityResult(a.RequestCode, Result.Canceled, null);
            if (next != null)
                MoveTo(next, 3);
            MoveTo(a, 0);
        }

        // ---- main loop ----

        static readonly object gate = new object();
        static readonly List<(long due, long seq, Action action)> queue = new List<(long, long, Action)>();
        static long seq;
        static int pendingAsync;
        static bool running;
        static readonly LoopContext loopContext = new LoopContext();

        public static void Post(Action a) => PostDelayed(a, 0);

        public static void PostDelayed(Action a, long ms)
        {
            lock (gate)
            {
                queue.Add((UptimeMillis + ms, seq++, a));
                Monitor.PulseAll(gate);
            }
        }

        // Runs what is due, in order, until idle, waiting (at most 2 s without news) for async void callbacks
        // still in flight. A call from inside a callback returns at once.
        public static void RunPending()
        {
            if (running)
                return;
            running = true;
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(loopContext);
            try
            {
                while (true)
                {
                    Action next;
                    lock (gate)
                    {
                        var due = queue.Where(q => q.due <= UptimeMillis).OrderBy(q => q.due).ThenBy(q => q.seq).ToList();
                        if (due.Count == 0)
                        {
                            if (pendingAsync > 0 && !Monitor.Wait(gate, 2000))
                                pendingAsync = 0;
                            if (pendingAsync > 0 || queue.Any(q => q.due <= UptimeMillis))
                                continue;
                            break;
                        }
                        queue.Remove(due[0]);
                        next = due[0].action;
                    }
                    next();
                }
            }
            finally
            {
                running = false;
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }

        public static void AdvanceClock(long ms)
        {
            var target = UptimeMillis + ms;
            if (!running)
                while (true)
                {
                    RunPending();
                    long next;
                    lock (gate)
                        next = queue.Where(q => q.due <= target).Select(q => q.due).DefaultIfEmpty(-1).Min();
                    if (next < 0)
                        break;
                    UptimeMillis = Math.Max(UptimeMillis, next);
                }
            UptimeMillis = target;
            RunPending();
        }

        // Counts the async void callbacks in flight. Their continuations run where the awaited work ends, so
        // code that blocks the main thread on a task (.Result) does not hang the loop.
        class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    // An async void callback that failed crashes the main thread, as on Android.
                    StandInDevice.Post(() => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw());
                }
            }

            public override void OperationStarted()
            {
                lock (gate) pendingAsync++;
            }

            public override void OperationCompleted()
            {
                lock (gate)
                {
                    pendingAsync = Math.Max(0, pendingAsync - 1);
                    Monitor.PulseAll(gate);
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        // ---- broadcasts ----

        public static void Broadcast(Intent i)
        {
            Post(() => Deliver(i));
            RunPending();
        }

        static void Deliver(Intent intent)
        {
            if (intent.Action == DataWedge.ApiAction || intent.Action == DataWedge.ScannerInputPluginAction)
                DataWedge.Receive(intent);
            foreach (var r in receivers.ToList())
                if (r.filter.Matches(intent) && receivers.Contains(r))
                    r.receiver.OnReceive(App, intent);
            // Manifest receivers here get every matching broadcast; from Android 8.0, apps
            // targeting it no longer receive most implicit broadcasts through the manifest.
            foreach (var t in AppAssembly.GetTypes().Where(t => t.GetCustomAttribute<BroadcastReceiverAttribute>()?.Enabled == true))
                if (t.GetCustomAttributes<IntentFilterAttribute>().Any(f => Filter(f).Matches(intent)))
                    ((BroadcastReceiver)Activator.CreateInstance(t)).OnReceive(App, intent);
        }

        static IntentFilter Filter(IntentFilterAttribute f)
        {
            var filter = new IntentFilter();
            filter.Actions.AddRange(f.Actions);
            filter.Categories.AddRange(f.Categories ?? new string[0]);
            return filter;
        }

        // ---- permissions ----

        static HashSet<string> Declared() => new HashSet<string>(
            XDocument.Load(System.IO.Path.Combine(AppFolder, "Properties", "AndroidManifest.xml")).Root.Elements("uses-permission")
                .Select(e => (string)e.Attribute(XName.Get("name", "http://schemas.android.com/apk/res/android"))));

        internal static Permission Check(string permission) =>
            Declared().Contains(permission) && (SdkInt < 23 || granted.Contains(permission)) ? Permission.Granted : Permission.Denied;

        // The permission dialog covers the activity while the user answers; the answer comes to OnRequestPermissionsResult.
        internal static void RequestPermissions(Activity a, string[] permissions, int requestCode) => Post(() =>
        {
            var declared = Declared();
            var dialog = SdkInt >= 23 && permissions.Any(p => declared.Contains(p) && !granted.Contains(p));
            var state = a.State;
            if (dialog)
                MoveTo(a, Math.Min(state, 2));
            var results = permissions.Select(p => Check(p) == Permission.Granted || (dialog && declared.Contains(p) && PermissionAnswer) ? Permission.Granted : Permission.Denied).ToArray();
            for (int i = 0; i < permissions.Length; i++)
                if (results[i] == Permission.Granted)
                    Grant(permissions[i]);
            a.OnRequestPermissionsResult(requestCode, permissions, results);
            if (dialog)
                MoveTo(a, state);
        });

        // ---- input and screen ----

        static long downTime;

        static View LaidOutContent()
        {
            var v = CurrentActivity.ContentView;
            v.Measure(View.MeasureSpec.MakeMeasureSpec(ScreenWidth, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(ScreenHeight, MeasureSpecMode.Exactly));
            v.Layout(0, 0, ScreenWidth, ScreenHeight);
            return v;
        }

        public static void Touch(MotionEventActions action, float x, float y)
        {
            if (action == MotionEventActions.Down)
                downTime = UptimeMillis;
            LaidOutContent().DispatchTouchEvent(MotionEvent.Obtain(downTime, UptimeMillis, action, x, y, 0));
            RunPending();
        }

        public static void Tap(float x, float y)
        {
            Touch(MotionEventActions.Down, x, y);
            AdvanceClock(50);
            Touch(MotionEventActions.Up, x, y);
            AdvanceClock(350);
        }

        public static void LongPress(float x, float y)
        {
            Touch(MotionEventActions.Down, x, y);
            AdvanceClock(700);
            Touch(MotionEventActions.Up, x, y);
        }

        public static void Swipe(float x1, float y1, float x2, float y2, long durationMs = 200, int steps = 10)
        {
            Touch(MotionEventActions.Down, x1, y1);
            for (int i = 1; i <= steps; i++)
            {
                AdvanceClock(durationMs / steps);
                Touch(MotionEventActions.Move, x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
            }
            Touch(MotionEventActions.Up, x2, y2);
        }

        static Bitmap Frame()
        {
            View.AnyInvalidated = false;
            var bitmap = Bitmap.CreateBitmap(ScreenWidth, ScreenHeight, Bitmap.Config.Argb8888);
            LaidOutContent().Draw(new Canvas(bitmap));
            return bitmap;
        }

        // Draws a frame, about 16 ms apart, while something invalidated (an animation runs).
        public static void DrawFrames(int max = 120)
        {
            for (int i = 0; i < max; i++)
            {
                using (Frame()) { }
                if (!View.AnyInvalidated)
                    break;
                AdvanceClock(16);
            }
        }

        public static byte[] Screenshot()
        {
            using (var bitmap = Frame())
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                return stream.ToArray();
            }
        }

        // ---- crashes ----

        public static void ThrowUncaught(Java.Lang.Throwable t) =>
            Java.Lang.Thread.DefaultUncaughtExceptionHandler.UncaughtException(Java.Lang.Thread.Main, t);

        // The device's own context: what every activity and the application wrap.
        class Device : Context
        {
            readonly Resources resources = new Resources();

            public override Resources Resources => resources;
            public override AssetManager Assets { get; } = new AssetManager();
            public override Context ApplicationContext => App;

            /// <summary>
            /// Only the window and input method services exist here, and any other name gives null;
            /// Android returns its many other system services.
            /// </summary>
            public override Java.Lang.Object GetSystemService(string name) =>
                name == WindowService ? new WindowManagerImpl() : name == InputMethodService ? new Views.InputMethods.InputMethodManager() : (Java.Lang.Object)null;

            public override void SendBroadcast(Intent intent) => Post(() => Deliver(intent));

            public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
            {
                receivers.Add((receiver, filter));
                // Always null here; Android returns the current sticky broadcast that matches the
                // filter, if there is one.
                return null;
            }

            public override void UnregisterReceiver(BroadcastReceiver receiver)
            {
                if (receivers.RemoveAll(r => r.receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }

            public override void StartActivity(Intent intent) => StartFrom(null, intent, -1);
        }
    }
}
