// Stand-in for Android's android.graphics.Color (Android platform, not available here).
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint argb;

        public Color(int r, int g, int b, int a) { argb = (uint)((a & 255) << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255)); }

        public static Color Argb(int a, int r, int g, int b) => new Color(r, g, b, a);

        public static Color Black => new Color(0, 0, 0, 255);
        public static Color White => new Color(255, 255, 255, 255);
        public static Color Red => new Color(255, 0, 0, 255);
        public static Color Yellow => new Color(255, 255, 0, 255);
        public static Color Purple => new Color(128, 0, 128, 255);
        public static Color Transparent => new Color(0, 0, 0, 0);

        public static implicit operator int(Color c) => (int)c.argb;

        internal SKColor ToSK() => new SKColor(argb);
    }
}
