/*
 * Loads a font file from the app's Android assets into a SkiaSharp typeface.
 */
using System;
using System.IO;
using Android.Runtime;
using Android.Content;
using Android.Graphics;
using Android.Content.Res;
using ElteNex.Data;
using Plugin.CurrentActivity;
using SkiaSharp;

[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.FontCachePlatformCode_Droid))]
namespace ElteNex.Droid
{
    public class FontCachePlatformCode_Droid : IFontCachePlatformCode
    {
        public SKTypeface GetSkTypefaceForFontAsset(string assetFileName)
        {
            AssetManager assets = CrossCurrentActivity.Current.AppContext.Assets;
            SKTypeface skTypeFace = null;
            using (var skAsset = assets.Open(assetFileName))
            {
                // The asset stream is closed when the using block ends, so the typeface is built
                // from an in-memory copy. That copy is rewound to position 0 because CopyTo leaves
                // it at the end.
                var mem = new MemoryStream();
                skAsset.CopyTo(mem);
                mem.Flush();
                mem.Position = 0;
                skTypeFace = SKTypeface.FromStream(mem);
            }
            return skTypeFace;
        }
    }
}
