// Stand-in for Android's android.graphics Rect, Point, PointF, Matrix and Path (Android platform, not available here).
using SkiaSharp;

namespace Android.Graphics
{
    public class Rect
    {
        public int Left, Top, Right, Bottom;

        public Rect() { }

        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;
    }

    public class Point
    {
        public int X, Y;

        public Point(int x, int y) { X = x; Y = y; }
    }

    public class PointF
    {
        public float X, Y;

        public PointF(float x, float y) { X = x; Y = y; }
    }

    public class Matrix
    {
        /// <summary>
        /// Only the identity exists here; Android's Matrix can also be scaled, rotated and
        /// translated.
        /// </summary>
        internal SKMatrix SKMatrix = SKMatrix.Identity;
    }

    public class Path
    {
        internal readonly SKPath SKPath = new SKPath();

        public void MoveTo(float x, float y) => SKPath.MoveTo(x, y);

        public void LineTo(float x, float y) => SKPath.LineTo(x, y);
    }
}
