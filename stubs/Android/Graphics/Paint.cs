// Stand-in for Android's android.graphics.Paint (Android platform, not available here).
using SkiaSharp;

namespace Android.Graphics
{
    public class Paint
    {
        public enum Style { Fill, Stroke }

        public enum Cap { Butt, Round }

        public enum Join { Miter, Round }

        internal readonly SKPaint SKPaint = new SKPaint();

        Typeface typeface = Typeface.Default;

        public Color Color { set => SKPaint.Color = value.ToSK(); }

        public int Alpha { set => SKPaint.Color = SKPaint.Color.WithAlpha((byte)value); }

        public bool AntiAlias { set => SKPaint.IsAntialias = value; }

        public float StrokeWidth { set => SKPaint.StrokeWidth = value; }

        public Cap StrokeCap { set => SKPaint.StrokeCap = value == Cap.Round ? SKStrokeCap.Round : SKStrokeCap.Butt; }

        public Join StrokeJoin { set => SKPaint.StrokeJoin = value == Join.Round ? SKStrokeJoin.Round : SKStrokeJoin.Miter; }

        public float TextSize { get => SKPaint.TextSize; set => SKPaint.TextSize = value; }

        // A bold style on a font that has no bold face is drawn with synthetic emboldening, as Android does.
        public Typeface Typeface
        {
            // Never null here: before any set, and after setting null, this gives
            // Typeface.Default, while Android's getTypeface gives null in both cases.
            get => typeface;
            set
            {
                typeface = value ?? Typeface.Default;
                SKPaint.Typeface = typeface.SKTypeface;
                SKPaint.FakeBoldText = typeface.Style == TypefaceStyle.Bold && !typeface.SKTypeface.IsBold;
            }
        }

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        public void SetStyle(Style style) => SKPaint.Style = style == Style.Stroke ? SKPaintStyle.Stroke : SKPaintStyle.Fill;

        public Xfermode SetXfermode(Xfermode xfermode)
        {
            SKPaint.BlendMode = xfermode?.BlendMode ?? SKBlendMode.SrcOver;
            return xfermode;
        }

        public Shader SetShader(Shader shader)
        {
            SKPaint.Shader = shader?.SKShader;
            return shader;
        }

        public ColorFilter SetColorFilter(ColorFilter filter)
        {
            SKPaint.ColorFilter = filter?.SKColorFilter;
            return filter;
        }

        public float MeasureText(string text) => SKPaint.MeasureText(text);

        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            var r = new SKRect();
            SKPaint.MeasureText(text.Substring(start, end - start), ref r);
            bounds.Left = (int)System.Math.Floor(r.Left);
            bounds.Top = (int)System.Math.Floor(r.Top);
            bounds.Right = (int)System.Math.Ceiling(r.Right);
            bounds.Bottom = (int)System.Math.Ceiling(r.Bottom);
        }
    }
}
