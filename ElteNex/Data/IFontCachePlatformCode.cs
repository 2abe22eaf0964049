/*
 * Platform lookup of a SkiaSharp typeface from a font asset file.
 */
using SkiaSharp;

namespace ElteNex.Data
{
    public interface IFontCachePlatformCode
    {
        SKTypeface GetSkTypefaceForFontAsset(string assetFileName);
    }
}
