// Stand-in for Android's android.renderscript blur (Android platform, not available here): a Skia Gaussian blur.
using Android.Graphics;
using SkiaSharp;

namespace Android.Renderscripts
{
    public class RenderScript
    {
        public static RenderScript Create(Content.Context context) => new RenderScript();

        public void Destroy()
        {
        }
    }

    public enum AllocationUsage { Script = 1 }

    public class Element
    {
        public static Element U8_4(RenderScript rs) => new Element();
    }

    public class Type
    {
        internal SKImageInfo Info;
    }

    public class Allocation
    {
        public enum MipmapControl { MipmapFull }

        internal SKBitmap Pixels;

        public Type Type => new Type { Info = Pixels.Info };

        public static Allocation CreateFromBitmap(RenderScript rs, Bitmap bitmap, MipmapControl mips, AllocationUsage usage) => new Allocation { Pixels = bitmap.SKBitmap.Copy() };

        public static Allocation CreateTyped(RenderScript rs, Type type) => new Allocation { Pixels = new SKBitmap(type.Info) };

        public void CopyTo(Bitmap bitmap) => Pixels.PeekPixels().ReadPixels(bitmap.SKBitmap.Info, bitmap.SKBitmap.GetPixels(), bitmap.SKBitmap.RowBytes);

        public void Destroy() => Pixels.Dispose();
    }

    public class ScriptIntrinsicBlur
    {
        Allocation input;
        float radius = 5;

        public static ScriptIntrinsicBlur Create(RenderScript rs, Element e) => new ScriptIntrinsicBlur();

        /// <summary>
        /// Any radius is accepted here; Android's setRadius throws an RSIllegalArgumentException
        /// unless 0 &lt; radius ≤ 25.
        /// </summary>
        public void SetRadius(float radius) => this.radius = radius;

        public void SetInput(Allocation input) => this.input = input;

        public void Destroy() => input = null;

        // RenderScript's Gaussian weights use sigma = 0.4 * radius + 0.6, and its edge pixels are clamped:
        // the input is padded with its edge pixels (Skia's raster blur treats outside as transparent).
        public void ForEach(Allocation output)
        {
            float sigma = 0.4f * radius + 0.6f;
            int pad = (int)(3 * sigma) + 1;
            var info = input.Pixels.Info;
            using (var padded = new SKBitmap(info.WithSize(info.Width + 2 * pad, info.Height + 2 * pad)))
            using (var padCanvas = new SKCanvas(padded))
            using (var edges = new SKPaint { BlendMode = SKBlendMode.Src, Shader = SKShader.CreateBitmap(input.Pixels, SKShaderTileMode.Clamp, SKShaderTileMode.Clamp, SKMatrix.CreateTranslation(pad, pad)) })
            using (var canvas = new SKCanvas(output.Pixels))
            using (var blur = new SKPaint { BlendMode = SKBlendMode.Src, ImageFilter = SKImageFilter.CreateBlur(sigma, sigma) })
            {
                padCanvas.DrawPaint(edges);
                canvas.DrawBitmap(padded, -pad, -pad, blur);
            }
        }
    }
}
