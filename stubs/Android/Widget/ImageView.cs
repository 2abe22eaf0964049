// Stand-in for Android's android.widget.ImageView (Android platform, not available here).
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using SkiaSharp;

namespace Android.Widget
{
    public class ImageView : View
    {
        Bitmap bitmap;
        ScaleType scaleType;

        public ImageView(Context context) : base(context) { }

        public void SetImageBitmap(Bitmap bm)
        {
            bitmap = bm;
            Invalidate();
        }

        // Android's own resources (ids 0x01......, such as its colours) have no file in the app: they draw nothing here.
        public void SetImageResource(int resId) => SetImageBitmap(resId >> 24 == 1 ? null : BitmapFactory.DecodeResource(Resources, resId));

        public void SetScaleType(ScaleType scaleType)
        {
            this.scaleType = scaleType;
            Invalidate();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(ResolveSize(bitmap?.Width ?? 0, widthMeasureSpec), ResolveSize(bitmap?.Height ?? 0, heightMeasureSpec));

        // Center: unscaled in the middle; otherwise (fit centre, Android's default) scaled to fit, in the middle.
        protected override void OnDraw(Canvas canvas)
        {
            if (bitmap == null || bitmap.Width == 0 || bitmap.Height == 0) return;
            float scale = scaleType == ScaleType.Center ? 1 : Math.Min((float)Width / bitmap.Width, (float)Height / bitmap.Height);
            var matrix = new Matrix { SKMatrix = SKMatrix.CreateScaleTranslation(scale, scale, (Width - bitmap.Width * scale) / 2, (Height - bitmap.Height * scale) / 2) };
            canvas.DrawBitmap(bitmap, matrix, null);
        }

        public sealed class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType Center = new ScaleType();

            ScaleType() { }
        }
    }
}
