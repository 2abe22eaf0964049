// Stand-in for Android's android.os (Bundle, Build, Environment, SystemClock, IBinder) (Android platform, not available here).
using System.Collections;
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map;

        public Bundle() { map = new Dictionary<string, object>(); }

        public Bundle(Bundle b) { map = new Dictionary<string, object>(b.map); }

        internal void Put(string key, object value) => map[key] = value;

        public object Get(string key) => map.TryGetValue(key, out var v) ? v : null;

        public void PutString(string key, string value) => Put(key, value);

        public string GetString(string key) => Get(key) as string;

        public Bundle GetBundle(string key) => Get(key) as Bundle;

        public string[] GetStringArray(string key) => Get(key) as string[];

        public IList GetParcelableArrayList(string key) => Get(key) as IList;

        public bool ContainsKey(string key) => map.ContainsKey(key);

        public ICollection<string> KeySet() => map.Keys;

        public bool IsEmpty => map.Count == 0;
    }

    public enum BuildVersionCodes
    {
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)StandInDevice.SdkInt;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(StandInDevice.ExternalStorageDirectory);
    }

    public static class SystemClock
    {
        /// <summary>
        /// This clock stands still until AdvanceClock moves it; Android's counts real milliseconds
        /// since boot, leaving out deep sleep.
        /// </summary>
        public static long UptimeMillis() => StandInDevice.UptimeMillis;
    }

    public interface IBinder
    {
    }
}
