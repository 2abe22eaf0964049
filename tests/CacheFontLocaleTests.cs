/*
 * Exercises the Android side of the icon, menu-button and watermark caches, the font-asset
 * typeface and the locale mapping by launching the app on StandInDevice and fetching each service
 * through DependencyService. Every test first calls Start, which resets the device, deletes the
 * four cache folders under Personal, sets the locale and the permission answer, and only then
 * launches and looks up the service. Cache tests write through the service, then read back through
 * it and, where the layout matters, straight from disk. Locale tests run inside KeepingCultures so
 * cultures changed by one test do not carry into the next.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android;
using ElteNex.Data;
using ElteNex.Views.Menu;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using static AppFiles;

// Jobs 11-15: the icon, menu button and watermark caches, the font from assets and the locale, reached as the
// shared code reaches them (DependencyService in an app started on the stand-in device).
public class CacheFontLocaleTests
{
    /// <summary>
    /// Locale and permission answer are set before Launch so the started app sees them, and the
    /// service of type T is looked up only after the launch.
    /// </summary>
    static T Start<T>(string locale = "en_US", bool permissionAnswer = true) where T : class
    {
        StandInDevice.Reset();
        // Each cache folder is deleted recursively so every test starts with empty caches and no
        // files left by an earlier test; "Icons" becomes Personal/Icons.
        foreach (var dir in new[] { "Icons", "MenuButtonImages", "SubMenuImages", "Watermark" }.Select(d => Path.Combine(Personal, d)))
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        StandInDevice.Locale = locale;
        StandInDevice.PermissionAnswer = permissionAnswer;
        StandInDevice.Launch(typeof(ElteNex.Droid.MainActivity).Assembly);
        return DependencyService.Get<T>();
    }

    /// <summary>
    /// The cache write methods take content as Base64 text; "x" becomes its UTF-8 bytes and then
    /// "eA==".
    /// </summary>
    static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    [Fact]
    public async Task IconCache_WritesAndReadsIconsAndIndex()
    {
        var cache = Start<ICBIconCachePlatformCode>();
        var id = new CBIconId { Type = "menu", Category = "stock", Name = "box" };
        // A fresh cache has no index file, so reading it gives null rather than an empty string.
        Assert.Null(await cache.ReadIndexFile());

        // WriteIcon decodes the Base64 and stores it under Icons/Type/Category/Name with the size
        // prefixed to the file name, so 48 and "box.svg" give "48_box.svg"; the returned icon is
        // not yet marked Loaded.
        var icon = await cache.WriteIcon(id, 48, "box.svg", Base64("<svg>48</svg>"));
        Assert.Equal("48_box.svg", icon.FileName);
        Assert.Equal(48, icon.Size);
        Assert.False(icon.Loaded);
        Assert.True(File.Exists(Path.Combine(Personal, "Icons", "menu", "stock", "box", "48_box.svg")));
        Assert.Equal("<svg>48</svg>", await cache.ReadIcon(id, icon));
        // Another Name points at another folder, so the same icon file name reads back null
        // instead of throwing.
        Assert.Null(await cache.ReadIcon(new CBIconId { Type = "menu", Category = "stock", Name = "other" }, icon));

        Assert.True(await cache.WriteIndexFile("<icons><icon name=\"box\"/></icons>"));
        Assert.Equal("<icons><icon name=\"box\"/></icons>", await cache.ReadIndexFile());
    }

    /// <summary>
    /// Each row puts a parent step, a rooted path or a deep climb into one of the four parts, and
    /// both WriteIcon and ReadIcon must reject it with ArgumentException.
    /// </summary>
    [Theory]
    [InlineData("..", "stock", "box", "a.svg")]
    [InlineData("menu", "../..", "box", "a.svg")]
    [InlineData("menu", "stock", "/tmp", "a.svg")]
    [InlineData("menu", "stock", "box", "../../../../../../a.svg")]
    public async Task IconCache_RefusesNamesThatLeaveTheIconsFolder(string type, string category, string name, string fileName)
    {
        var cache = Start<ICBIconCachePlatformCode>();
        var id = new CBIconId { Type = type, Category = category, Name = name };
        await Assert.ThrowsAsync<ArgumentException>(() => cache.WriteIcon(id, 16, fileName, Base64("x")));

        // A real icon is written first so the read below fails because of the path check, not
        // because no file exists.
        await cache.WriteIcon(new CBIconId { Type = "menu", Category = "stock", Name = "box" }, 16, "a.svg", Base64("x"));
        await Assert.ThrowsAsync<ArgumentException>(() => cache.ReadIcon(id, new CBIcon { FileName = fileName }));
    }

    [Fact]
    public async Task MenuButtonCache_ButtonImagesAndIndexRoundTrip()
    {
        var cache = Start<ICBMenuButtonCachePlatformCode>();
        // True here means button images travel as int arrays, which is why ReadButtonImage's
        // result is cast to int[] below.
        Assert.True(cache.IsImageDataInts());
        Assert.Null(await cache.ReadIndexFile());
        Assert.Null(await cache.ReadButtonImage("b1"));

        // The values cover the sign bit, zero, all bits set and int.MinValue, so a round trip
        // would show any sign or byte-order slip.
        var pixels = new[] { unchecked((int)0xFF102030), 0, -1, 0x7F00FF00, int.MinValue };
        Assert.True(await cache.WriteButtonImage(pixels, "b1"));
        Assert.Equal(pixels, (int[])await cache.ReadButtonImage("b1"));
        // Five ints at four bytes each make exactly 20 bytes, so the file holds the raw pixels and
        // nothing else.
        Assert.Equal(20, new FileInfo(Path.Combine(Personal, "MenuButtonImages", "b1")).Length);

        // Each Remove method answers false, whether or not it removed a file.
        Assert.False(await cache.RemoveButtonImage("b1"));
        Assert.Null(await cache.ReadButtonImage("b1"));

        Assert.True(await cache.WriteIndexFile("<buttons/>"));
        Assert.Equal("<buttons/>", await cache.ReadIndexFile());
    }

    [Fact]
    public async Task MenuButtonCache_SmallerSubMenuImageReplacesALargerOneWhole()
    {
        var cache = Start<ICBMenuButtonCachePlatformCode>();
        // 300 bytes, 0 to 255 then 0 to 43, far longer than the later 5-byte image, so any tail
        // left by the first write would break the equality after the second.
        var large = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
        var small = new byte[] { 9, 8, 7, 6, 5 };

        Assert.True(await cache.WriteSubMenuImage(SKData.CreateCopy(large), "sub.png"));
        Assert.Equal(large, (await cache.ReadSubMenuImage("sub.png")).ToArray());
        Assert.True(await cache.WriteSubMenuImage(SKData.CreateCopy(small), "sub.png"));
        Assert.Equal(small, (await cache.ReadSubMenuImage("sub.png")).ToArray());
        // The second copy on external storage holds the same bytes.
        Assert.Equal(small, File.ReadAllBytes(Path.Combine(StandInDevice.ExternalStorageDirectory, "cbappsdebugfiles", "sub.png")));

        Assert.False(await cache.RemoveSubMenuImage("sub.png"));
        Assert.Null(await cache.ReadSubMenuImage("sub.png"));
    }

    [Fact]
    public async Task MenuButtonCache_SubMenuImageIsSavedWithoutExternalStorage()
    {
        var cache = Start<ICBMenuButtonCachePlatformCode>();
        // No storage mounted: a plain file stands where its folder would be.
        StandInDevice.ExternalStorageDirectory = Path.Combine(Personal, "unmounted");
        // The write still answers true and the Personal copy reads back even though the external
        // folder cannot be created.
        File.WriteAllText(StandInDevice.ExternalStorageDirectory, "");
        Assert.True(await cache.WriteSubMenuImage(SKData.CreateCopy(new byte[] { 1, 2, 3 }), "sub.png"));
        Assert.Equal(new byte[] { 1, 2, 3 }, (await cache.ReadSubMenuImage("sub.png")).ToArray());
    }

    [Fact]
    public async Task MenuButtonCache_WriteSubMenuImageAsksForMissingStoragePermission()
    {
        // Refused at the start, so storage permission is missing when the image is written.
        var cache = Start<ICBMenuButtonCachePlatformCode>(permissionAnswer: false);
        // The activity is captured once so both permission checks after the write query the same
        // context.
        var activity = StandInDevice.CurrentActivity;
        Assert.NotEqual(Android.Content.PM.Permission.Granted,
            Android.Support.V4.Content.ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.WriteExternalStorage));

        // The answer is switched to true before the write so the permission request the write
        // raises is granted when RunPending delivers it.
        StandInDevice.PermissionAnswer = true;
        await cache.WriteSubMenuImage(SKData.CreateCopy(new byte[] { 1, 2, 3 }), "perm.png");
        StandInDevice.RunPending();

        Assert.Equal(Android.Content.PM.Permission.Granted,
            Android.Support.V4.Content.ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.WriteExternalStorage));
        // Read storage permission ends up granted as well, so the request covers read as well as
        // write.
        Assert.Equal(Android.Content.PM.Permission.Granted,
            Android.Support.V4.Content.ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.ReadExternalStorage));
    }

    [Fact]
    public async Task MenuButtonCache_SizeCacheRoundTripsWithOffsetsAndLengths()
    {
        var cache = Start<ICBMenuButtonCachePlatformCode>();
        var written = new CBMenuSubMenuSizeMenuButtonCache("stock", 2, 2, 3);
        // Each of the three entries gets four ints from i*10-15 upward; entry 1 gets -5, -4, -3,
        // -2.
        for (int i = 0; i < 3; i++)
            written.ButtonEntries[i].ImageData = Enumerable.Range(i * 10, 4).Select(v => v - 15).ToArray();
        // No size-cache file exists yet, so a read into a freshly made cache answers false.
        Assert.False(await cache.ReadSizeCache(new CBMenuSubMenuSizeMenuButtonCache("stock", 2, 2, 3)));

        // The flag is set so the write can be seen clearing it.
        written.NeedsToBeWritten = true;
        Assert.True(await cache.WriteSizeCache(written));
        Assert.True(written.HasFile);
        Assert.False(written.NeedsToBeWritten);
        // Four ints take 16 bytes per entry, so the entries sit back to back at offsets 0, 16 and
        // 32.
        Assert.Equal(new long[] { 0, 16, 32 }, written.ButtonEntries.Select(e => e.ImageDataOffset));
        Assert.Equal(new long[] { 16, 16, 16 }, written.ButtonEntries.Select(e => e.ImageDataLength));

        var read = new CBMenuSubMenuSizeMenuButtonCache("stock", 2, 2, 3);
        // One entry is marked changed before the read to show that a successful read resets
        // ImageDataChanged on every entry.
        read.ButtonEntries[1].ImageDataChanged = true;
        Assert.True(await cache.ReadSizeCache(read));
        Assert.True(read.ButtonsAreLoaded);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal((int[])written.ButtonEntries[i].ImageData, (int[])read.ButtonEntries[i].ImageData);
            Assert.True(read.ButtonEntries[i].IsLoaded);
            Assert.False(read.ButtonEntries[i].ImageDataChanged);
        }

        // Removing answers false, yet the following read finds no file.
        Assert.False(await cache.RemoveSizeCache(read));
        Assert.False(await cache.ReadSizeCache(new CBMenuSubMenuSizeMenuButtonCache("stock", 2, 2, 3)));
    }

    [Fact]
    public async Task WatermarkCache_SplitsMd5AndImageAndDeletes()
    {
        var cache = Start<ICBWatermarkPlatformCode>();
        // With nothing cached, reading gives null and deleting answers false; after a real delete
        // below it answers true.
        Assert.Null(await cache.ReadWatermarkImage());
        Assert.False(await cache.DeleteWatermarkImage());

        var image = new byte[] { 0, 0, 137, 80, 78, 71, 0, 1 };
        // The first write, with a longer hash and 500 zero bytes, is overwritten by the second, so
        // the read must return only the second hash and image with no tail of the first.
        Assert.True(await cache.WriteWatermarkImage("0cc175b9c0f1b6a831c399e269772661" + "ffff", new byte[500]));
        Assert.True(await cache.WriteWatermarkImage("0cc175b9c0f1b6a831c399e269772661", image));
        var read = await cache.ReadWatermarkImage();
        Assert.Equal("0cc175b9c0f1b6a831c399e269772661", read.Item1);
        Assert.Equal(image, read.Item2);

        Assert.True(await cache.DeleteWatermarkImage());
        Assert.Null(await cache.ReadWatermarkImage());

        // An empty watermarkFile holds no hash or image, so reading it gives null rather than
        // throwing.
        File.WriteAllBytes(Path.Combine(Personal, "Watermark", "watermarkFile"), new byte[0]);
        Assert.Null(await cache.ReadWatermarkImage());
    }

    [Fact]
    public void FontCache_MakesTheTypefaceFromTheShippedFontAsset()
    {
        var fonts = Start<IFontCachePlatformCode>();
        // The path is relative to the app's assets; a width over 100 for "Orders" at size 40 shows
        // real glyph widths came from the font file.
        var typeface = fonts.GetSkTypefaceForFontAsset("Fonts/DejaVuSans.ttf");
        Assert.NotNull(typeface);
        Assert.Equal("DejaVu Sans", typeface.FamilyName);
        using (var paint = new SKPaint { Typeface = typeface, TextSize = 40 })
            Assert.True(paint.MeasureText("Orders") > 100);
    }

    /// <summary>
    /// Device locales use an underscore and cultures a hyphen: in_ID maps to id-ID, gsw in either
    /// country to de-CH, ms_MY falls back to plain ms, an unknown country keeps the language and an
    /// unknown language falls back to en.
    /// </summary>
    [Theory]
    [InlineData("en_US", "en-US")]
    [InlineData("in_ID", "id-ID")]
    [InlineData("ms_MY", "ms")]
    [InlineData("gsw_CH", "de-CH")]
    [InlineData("gsw_LI", "de-CH")]
    [InlineData("fr_XX", "fr")]
    [InlineData("xx_YY", "en")]
    public void Localize_MapsTheDeviceLocaleToACulture(string deviceLocale, string culture) =>
        KeepingCultures(() => Assert.Equal(culture, Start<ILocalize>(deviceLocale).GetCurrentCultureInfo().Name));

    [Fact]
    public void Localize_SetLocaleSetsTheThreadsCultures() => KeepingCultures(() =>
    {
        // SetLocale sets both CurrentCulture and CurrentUICulture on the calling thread, which
        // KeepingCultures puts back afterwards.
        Start<ILocalize>().SetLocale(new CultureInfo("de-DE"));
        Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
        Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
    });

    // The app sets the thread's cultures from the device locale when it starts.
    static void KeepingCultures(Action test)
    {
        // Both cultures are saved as a tuple, and finally restores them even when an assertion
        // inside test throws.
        var saved = (Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture);
        try { test(); }
        finally { (Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture) = saved; }
    }
}
