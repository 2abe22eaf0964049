// Stand-in for Android's android.graphics.Bitmap and BitmapFactory (Android platform, not available here).
using System;
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : IDisposable
    {
        public enum Config { Argb8888 }

        public enum CompressFormat { Png }

        internal SKBitmap SKBitmap;

        // As on Android, only a bitmap made blank or copied as mutable can be erased or drawn on.
        internal Bitmap(SKBitmap bitmap, bool mutable = false) { SKBitmap = bitmap; IsMutable = mutable; }

        internal bool IsMutable { get; }

        public int Width => SKBitmap.Width;

        public int Height => SKBitmap.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            var bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul));
            bitmap.Erase(SKColors.Transparent);
            return new Bitmap(bitmap, true);
        }

        // Android's int ARGB colours lie in memory (little-endian) as unpremultiplied BGRA bytes.
        public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
        {
            // Android throws ArrayIndexOutOfBoundsException when the array is too short; this stub
            // throws ArgumentOutOfRangeException instead.
            if (colors.Length < width * height) throw new ArgumentOutOfRangeException(nameof(colors));
            var bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul));
            var pin = GCHandle.Alloc(colors, GCHandleType.Pinned);
            using (var source = new SKPixmap(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Unpremul), pin.AddrOfPinnedObject()))
                source.ReadPixels(bitmap.Info, bitmap.GetPixels(), bitmap.RowBytes);
            pin.Free();
            return new Bitmap(bitmap);
        }

        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(SKBitmap.Copy(), isMutable);

        public int GetPixel(int x, int y) => (int)(uint)SKBitmap.GetPixel(x, y);

        public void EraseColor(int color)
        {
            if (!IsMutable) throw new Java.Lang.IllegalStateException("cannot erase immutable bitmaps");
            SKBitmap.Erase(new SKColor((uint)color));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream) => SKBitmap.Encode(stream, SKEncodedImageFormat.Png, quality);

        public void Dispose() => SKBitmap.Dispose();
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => Decode(SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length)));

        /// <summary>
        /// The file is decoded at its own size here; Android's DecodeResource scales a drawable
        /// from its folder's density to the screen's.
        /// </summary>
        public static Bitmap DecodeResource(Content.Res.Resources res, int id) => Decode(SKBitmap.Decode(res.GetFilePath(id)));

        static Bitmap Decode(SKBitmap decoded)
        {
            if (decoded == null) return null;
            if (decoded.ColorType == SKColorType.Bgra8888 && decoded.AlphaType == SKAlphaType.Premul) return new Bitmap(decoded);
            var bitmap = new SKBitmap(new SKImageInfo(decoded.Width, decoded.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
            decoded.PeekPixels().ReadPixels(bitmap.Info, bitmap.GetPixels(), bitmap.RowBytes);
            decoded.Dispose();
            return new Bitmap(bitmap);
        }
    }
}
