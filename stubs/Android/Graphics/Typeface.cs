// Stand-in for Android's android.graphics.Typeface (Android platform, not available here).
using System.Collections.Generic;
using System.IO;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
    public enum TypefaceStyle { Normal = 0, Bold = 1 }

    public class Typeface
    {
        static readonly Dictionary<string, Typeface> assetCache = new Dictionary<string, Typeface>();

        internal readonly SKTypeface SKTypeface;
        internal readonly TypefaceStyle Style;

        Typeface(SKTypeface typeface, TypefaceStyle style) { SKTypeface = typeface; Style = style; }

        public static Typeface Default { get; } = new Typeface(SKTypeface.Default, TypefaceStyle.Normal);

        /// <summary>
        /// Reuses the family's face and only records the style, so Paint fakes bold; Android picks
        /// the family's real bold face if present.
        /// </summary>
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface((family ?? Default).SKTypeface, style);

        // Android keeps the typefaces made from assets, keyed by path.
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            lock (assetCache)
            {
                if (!assetCache.TryGetValue(path, out var typeface))
                {
                    var bytes = new MemoryStream();
                    using (var asset = mgr.Open(path)) asset.CopyTo(bytes);
                    var sk = SKTypeface.FromData(SKData.CreateCopy(bytes.ToArray()));
                    if (sk == null) throw new System.ArgumentException("native typeface cannot be made");
                    assetCache[path] = typeface = new Typeface(sk, TypefaceStyle.Normal);
                }
                return typeface;
            }
        }
    }
}
