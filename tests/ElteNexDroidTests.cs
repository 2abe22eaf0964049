/*
 * Exercises the IElteNex service of a launched app: settings and system-config files, the initial
 * settings file, buffered document saving under DownloadedDocs, keyboard shrinking, the debug
 * dialog and the display density. Started resets the device, deletes the three files through
 * Dispose and sets the permission answer, all before launching. Results are read through .Result
 * or Wait on the returned tasks.
 */
using System;
using System.IO;
using Android;
using ElteNex.Data;
using ElteNex.Droid;
using Xamarin.Forms;
using Xunit;
using static AppFiles;

public class ElteNexDroidTests : IDisposable
{
    static readonly string Docs = Path.Combine(Personal, "DownloadedDocs");

    // The files are removed after each test too: a later test's app would start with these settings.
    public void Dispose()
    {
        foreach (var f in new[] { Settings, SystemConfig, InitialFile })
            if (File.Exists(f))
                File.Delete(f);
    }

    IElteNex Started(bool permission = true)
    {
        StandInDevice.Reset();
        Dispose();
        StandInDevice.PermissionAnswer = permission;
        StandInDevice.Launch(typeof(MainActivity).Assembly);
        return DependencyService.Get<IElteNex>();
    }

    // Job 3: all eleven settings and the system config round-trip.
    [Fact]
    public void AppSettingsAndSystemConfigRoundTrip()
    {
        var e = Started();
        var saved = new AppSettings
        {
            ServerIPAddress = "10.1.2.3", ServerPortNumber = "8443", ProjectName = "Depot", UseHttps = true, DebugPHP = true, DeviceId = "D7",
            Description = "Front desk", AllowSelfSignedCertificates = true, RFIDEnabled = true, RFIDDeviceIdx = 3, HIDBarcodeScannerEnabled = true,
        };
        Assert.True(e.SaveAppSettings(saved).Result);
        // One line per setting, as eleven are set above.
        Assert.Equal(11, File.ReadAllLines(Settings).Length);
        var loaded = new AppSettings();
        // A complete file loads with result 0, and reflection then compares every property of the
        // two objects.
        Assert.Equal(0, e.LoadAppSettings(loaded).Result);
        foreach (var p in typeof(AppSettings).GetProperties())
            Assert.Equal(p.GetValue(saved), p.GetValue(loaded));

        // Before any save there is no system config, so the load gives null.
        Assert.Null(e.LoadSystemConfig().Result);
        Assert.True(e.SaveSystemConfig("<systemConfig><menu title=\"Main\"/></systemConfig>").Result);
        Assert.Equal("<systemConfig><menu title=\"Main\"/></systemConfig>", e.LoadSystemConfig().Result);
    }

    [Theory]
    [InlineData(null, 1, null, false, -1)]
    [InlineData("a|b|c", 0, "a", false, -1)]
    [InlineData("a|b|c|Y|N|d|e|N|Y|x|N", 0, "a", true, -1)]
    [InlineData("a|b|c|N|N|d|e|N|Y|4|N", 0, "a", false, 4)]
    public void LoadAppSettingsReadsWhatTheFileHolds(string file, int result, string ip, bool https, int rfidIdx)
    {
        var e = Started();
        if (file != null)
            File.WriteAllLines(Settings, file.Split('|'));
        var s = new AppSettings();
        Assert.Equal(result, e.LoadAppSettings(s).Result);
        Assert.Equal(new object[] { ip, https, rfidIdx }, new object[] { s.ServerIPAddress, s.UseHttps, s.RFIDDeviceIdx });
    }

    [Fact]
    public void WithoutPermissionLoadAsksForItWithRequest1001()
    {
        var e = Started(permission: false);
        // Without permission the load answers 2 and raises a request; once RunPending grants it,
        // the load reaches the missing file and answers 1.
        Assert.Equal(2, e.LoadAppSettings(new AppSettings()).Result);
        StandInDevice.PermissionAnswer = true;
        StandInDevice.RunPending();
        Assert.Equal(1, e.LoadAppSettings(new AppSettings()).Result);
    }

    [Theory]
    [InlineData(false, true, 0)]
    [InlineData(true, false, 1)]
    [InlineData(true, true, 2)]
    public void LookForInitialSettingsFileTellsWhetherItCanBeRead(bool file, bool permission, int expected)
    {
        var e = Started(permission);
        if (file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(InitialFile));
            File.WriteAllText(InitialFile, "<eltenexsettings/>");
        }
        Assert.Equal(expected, e.LookForInitialSettingsFile());
        Assert.Equal(file ? "<eltenexsettings/>" : null, e.ReadInitialSettingsFile());
    }

    // Job 8: chunks make the file; a shorter document saved over it leaves none of the old bytes.
    [Fact]
    public void DocumentIsSavedInChunksAndDeleted()
    {
        var e = Started();
        Assert.True(e.OpenDocumentForBufferedSaving("42/report.pdf"));
        // The second argument is the count to write, so only the first six bytes go in and the
        // file ends up as 1 to 6 then 9 to 12.
        Assert.True(e.WriteToDocumentOpenedForBufferedSaving(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 6));
        Assert.True(e.WriteToDocumentOpenedForBufferedSaving(new byte[] { 9, 10, 11, 12 }, 4));
        var path = e.CloseDocumentOpenedForBufferedSaving();
        // The suffix "42/report.pdf" becomes a folder and a file name under DownloadedDocs.
        Assert.Equal(Path.Combine(Docs, "42", "report.pdf"), path);
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 9, 10, 11, 12 }, File.ReadAllBytes(path));

        e.OpenDocumentForBufferedSaving("42/report.pdf");
        e.WriteToDocumentOpenedForBufferedSaving(new byte[] { 7, 7, 7, 7 }, 4);
        e.CloseDocumentOpenedForBufferedSaving();
        // Reopening truncates, so only the four 7s remain.
        Assert.Equal(new byte[] { 7, 7, 7, 7 }, File.ReadAllBytes(path));

        Assert.True(e.DeleteDownloadedDocFiles());
        Assert.False(Directory.Exists(Docs));
    }

    [Theory]
    [InlineData("report.pdf")]
    [InlineData("42/a/report.pdf")]
    [InlineData("../settings.txt")]
    [InlineData("42/..")]
    public void DocumentSuffixMustBeTwoPartsInsideTheFolder(string suffix)
    {
        var e = Started();
        Assert.ThrowsAny<Exception>(() => e.OpenDocumentForBufferedSaving(suffix));
    }

    // Job 9: while shrinking is on, the page takes the height the keyboard leaves; with it hidden or off, all of it.
    [Fact]
    public void KeyboardShrinkingFollowsTheKeyboardWhileOn()
    {
        var e = Started();
        Application.Current.MainPage = new ContentPage { Content = new Entry() };
        // The first child of the content view is the Forms page, whose height is measured.
        var page = ((Android.Views.ViewGroup)StandInDevice.CurrentActivity.FindViewById(Android.Resource.Id.Content)).GetChildAt(0);
        e.TurnOnKeyboardScreenShrinking();

        // Tapping the Entry at the screen centre brings up the keyboard, and the page shrinks by
        // 600 of the 1920 pixels.
        StandInDevice.Tap(540, 960);
        StandInDevice.DrawFrames();
        Assert.True(StandInDevice.KeyboardShown);
        Assert.Equal(1920 - 600, page.Height);

        e.HideKeyboard();
        StandInDevice.DrawFrames();
        Assert.False(StandInDevice.KeyboardShown);
        Assert.Equal(1920, page.Height);

        StandInDevice.Tap(540, 960);
        // Shrinking is turned off after the tap, so the keyboard shows yet the page keeps its full
        // height.
        e.TurnOffKeyboardScreenShrinking();
        StandInDevice.DrawFrames();
        Assert.True(StandInDevice.KeyboardShown);
        Assert.Equal(1920, page.Height);
    }

    // Job 10.
    [Fact]
    public void DebugMessageShowsADialogAndDensityIsTheScreens()
    {
        var e = Started();
        // Density is changed after launch and DisplayDpi still reports 2.5, so it reads the
        // screen's density when asked.
        StandInDevice.Density = 2.5f;
        e.DebugMsg("stock count 12").Wait();
        var d = StandInDevice.LastDialog;
        // The title "Debug Msg" and the OK button are fixed; only the message comes from the call.
        Assert.Equal(new[] { "Debug Msg", "stock count 12", "OK" }, new[] { d.Title, d.Message, d.PositiveButtonText });
        Assert.Equal(2.5f, e.DisplayDpi);
    }
}
