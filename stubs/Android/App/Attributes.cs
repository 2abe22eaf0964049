// Stand-in for Xamarin.Android's manifest attributes (Activity, BroadcastReceiver, IntentFilter) (Android platform, not available here).
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>
    /// Only some of Xamarin.Android's ActivityAttribute properties are declared here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }

        public string[] Categories { get; set; }
    }
}
