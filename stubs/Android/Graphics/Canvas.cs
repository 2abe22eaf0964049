// Stand-in for Android's android.graphics.Canvas (Android platform, not available here).
using SkiaSharp;

namespace Android.Graphics
{
    public class Canvas
    {
        internal readonly SKCanvas SKCanvas;

        public Canvas(Bitmap bitmap) : this(new SKCanvas(bitmap.IsMutable ? bitmap.SKBitmap : throw new Java.Lang.IllegalStateException("Immutable bitmap passed to Canvas constructor")), bitmap.Width, bitmap.Height) { }

        internal Canvas(SKCanvas canvas, int width, int height) { SKCanvas = canvas; Width = width; Height = height; }

        public int Width { get; }

        public int Height { get; }

        public int Save() => SKCanvas.Save();

        /// <summary>
        /// A Restore with no Save left to undo is ignored here, while Android throws
        /// IllegalStateException.
        /// </summary>
        public void Restore() => SKCanvas.Restore();

        public void Translate(float dx, float dy) => SKCanvas.Translate(dx, dy);

        public bool ClipRect(float left, float top, float right, float bottom)
        {
            SKCanvas.ClipRect(new SKRect(left, top, right, bottom));
            return !SKCanvas.LocalClipBounds.IsEmpty;
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint) => SKCanvas.DrawRect(new SKRect(left, top, right, bottom), paint.SKPaint);

        public void DrawCircle(float cx, float cy, float radius, Paint paint) => SKCanvas.DrawCircle(cx, cy, radius, paint.SKPaint);

        public void DrawPath(Path path, Paint paint) => SKCanvas.DrawPath(path.SKPath, paint.SKPaint);

        public void DrawText(string text, float x, float y, Paint paint) => SKCanvas.DrawText(text, x, y, paint.SKPaint);

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => SKCanvas.DrawBitmap(bitmap.SKBitmap, left, top, paint?.SKPaint);

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
            SKCanvas.Save();
            SKCanvas.Concat(ref matrix.SKMatrix);
            SKCanvas.DrawBitmap(bitmap.SKBitmap, 0, 0, paint?.SKPaint);
            SKCanvas.Restore();
        }
    }
}
