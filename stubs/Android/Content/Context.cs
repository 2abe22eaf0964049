// Stand-in for Android's android.content.Context, ContextWrapper and BroadcastReceiver (Android platform, not available here).
using System;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string WindowService = "window";
        public const string InputMethodService = "input_method";

        public abstract Resources Resources { get; }
        public abstract AssetManager Assets { get; }
        public abstract Context ApplicationContext { get; }
        public abstract Java.Lang.Object GetSystemService(string name);
        public abstract void SendBroadcast(Intent intent);
        public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter);
        public abstract void UnregisterReceiver(BroadcastReceiver receiver);
        public abstract void StartActivity(Intent intent);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }

        public Context BaseContext { get; internal set; }

        public override Resources Resources => BaseContext.Resources;
        public override AssetManager Assets => BaseContext.Assets;
        public override Context ApplicationContext => BaseContext.ApplicationContext;
        public override Java.Lang.Object GetSystemService(string name) => BaseContext.GetSystemService(name);
        public override void SendBroadcast(Intent intent) => BaseContext.SendBroadcast(intent);
        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => BaseContext.RegisterReceiver(receiver, filter);
        public override void UnregisterReceiver(BroadcastReceiver receiver) => BaseContext.UnregisterReceiver(receiver);
        public override void StartActivity(Intent intent) => BaseContext.StartActivity(intent);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>
    /// This has no Which property, unlike Xamarin.Android's DialogClickEventArgs, which tells which
    /// button was clicked.
    /// </summary>
    public class DialogClickEventArgs : EventArgs
    {
    }
}
