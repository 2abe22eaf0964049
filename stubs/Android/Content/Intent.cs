// Stand-in for Android's android.content.Intent and IntentFilter (Android platform, not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        Bundle extras;

        public Intent() { }

        public Intent(string action) { Action = action; }

        /// <summary>
        /// The context is ignored and the component is kept as the class Type, whereas Android
        /// builds a ComponentName from the context's package and the class.
        /// </summary>
        public Intent(Context context, Type type) { Component = type; }

        internal Type Component { get; }

        public string Action { get; set; }

        public string Type { get; set; }

        public Android.Net.Uri Data { get; set; }

        public ICollection<string> Categories { get; } = new HashSet<string>();

        public Bundle Extras => extras == null ? null : new Bundle(extras);

        public Intent SetAction(string action) { Action = action; return this; }

        public Intent SetType(string type) { Type = type; return this; }

        public Intent AddCategory(string category) { Categories.Add(category); return this; }

        Intent Put(string name, object value)
        {
            (extras = extras ?? new Bundle()).Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, Bundle value) => Put(name, value);
        internal Intent PutExtra(string name, Intent value) => Put(name, value);

        public Intent PutExtras(Bundle bundle)
        {
            foreach (var key in bundle.KeySet())
                Put(key, bundle.Get(key));
            return this;
        }

        public bool HasExtra(string name) => extras != null && extras.ContainsKey(name);

        public string GetStringExtra(string name) => extras?.GetString(name);

        public string[] GetStringArrayExtra(string name) => extras?.GetStringArray(name);

        public Bundle GetBundleExtra(string name) => extras?.GetBundle(name);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
    }

    /// <summary>
    /// Matching here compares only actions and categories, whereas Android's IntentFilter also
    /// matches the data and MIME type.
    /// </summary>
    public class IntentFilter : Java.Lang.Object
    {
        internal readonly List<string> Actions = new List<string>();
        internal readonly List<string> Categories = new List<string>();

        public void AddAction(string action) => Actions.Add(action);

        public void AddCategory(string category) => Categories.Add(category);

        // Android's rule: the action is one of the filter's, and every category of the intent is in the filter.
        internal bool Matches(Intent intent) =>
            Actions.Contains(intent.Action) && intent.Categories.All(Categories.Contains);
    }
}

namespace Android.Net
{
    /// <summary>
    /// This only keeps the string, whereas Android's Uri parses it into scheme, authority and path,
    /// none of which can be read here.
    /// </summary>
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}
