// Stand-in for Android's android.util (Log, Base64, DisplayMetrics, AttributeSet, TypedValue units) (Android platform, not available here).
using System;

namespace Android.Util
{
    public static class Log
    {
        static int Write(string level, string tag, string msg)
        {
            var line = level + "/" + tag + ": " + msg;
            Console.Error.WriteLine(line);
            return line.Length;
        }

        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }

    [Flags]
    public enum Base64Flags
    {
        Default = 0,
    }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density => StandInDevice.Density;
        /// <summary>
        /// Equals Density here and ignores the user's font scale, which Android's scaledDensity
        /// includes.
        /// </summary>
        public float ScaledDensity => StandInDevice.Density;
        public int WidthPixels => StandInDevice.ScreenWidth;
        public int HeightPixels => StandInDevice.ScreenHeight;
    }

    public interface IAttributeSet
    {
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Sp = 2,
    }
}
