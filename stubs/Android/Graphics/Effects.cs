// Stand-in for Android's android.graphics Shader, LinearGradient, Xfermode, PorterDuff and colour filters (Android platform, not available here).
using SkiaSharp;

namespace Android.Graphics
{
    public class Shader
    {
        public enum TileMode { Clamp = SKShaderTileMode.Clamp }

        internal SKShader SKShader;
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile)
        {
            SKShader = SKShader.CreateLinearGradient(new SKPoint(x0, y0), new SKPoint(x1, y1), new[] { color0.ToSK(), color1.ToSK() }, (SKShaderTileMode)tile);
        }
    }

    public class PorterDuff
    {
        public enum Mode { Clear = SKBlendMode.Clear }
    }

    public class Xfermode
    {
        internal SKBlendMode BlendMode;
    }

    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode) { BlendMode = (SKBlendMode)mode; }
    }

    public class ColorFilter
    {
        internal SKColorFilter SKColorFilter;
    }

    // Multiplies each pixel's RGB by mul's and adds add's, leaving alpha alone.
    public class LightingColorFilter : ColorFilter
    {
        public LightingColorFilter(int mul, int add) { SKColorFilter = SKColorFilter.CreateLighting(new SKColor((uint)mul), new SKColor((uint)add)); }
    }
}
