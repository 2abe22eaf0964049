using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using ElteNex;
using ElteNex.Droid;
using ElteNex.Views.MainMenu;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using static AppFiles;

public class AppStartTests : IDisposable
{

    /// <summary>
    /// xUnit creates a fresh instance for each test and disposes it afterwards, so the device reset
    /// and the file deletion run before every test and the deletion runs again after it.
    /// </summary>
    public AppStartTests()
    {
        StandInDevice.Reset();
        Dispose();
    }

    public void Dispose()
    {
        foreach (var f in new[] { Settings, SystemConfig, InitialFile })
            if (File.Exists(f))
                File.Delete(f);
    }

    /// <summary>
    /// Null extras launch the app with none. The cast assumes the launched assembly sets
    /// Application.Current to an App.
    /// </summary>
    static App Launch(Dictionary<string, string> extras = null)
    {
        StandInDevice.Launch(typeof(MainActivity).Assembly, extras);
        return (App)Application.Current;
    }

    static void WriteInitialFile()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(InitialFile));
        // RFIDDeviceIdx 2 in this file is what appears on the tenth line of the saved settings
        // file in the import test.
        File.WriteAllText(InitialFile, "<eltenexsettings><ServerIPAddress>10.0.0.5</ServerIPAddress><ServerPortNumber>8080</ServerPortNumber>" +
            "<ProjectName>Depot</ProjectName><UseHttps>true</UseHttps><RFIDDeviceIdx>2</RFIDDeviceIdx></eltenexsettings>");
    }

    // Job 1: the launcher hands its extras to MainActivity, whose App shows the main menu.
    [Fact]
    public void LauncherStartsTheAppWithItsStartupActionAndShowsTheMainMenu()
    {
        File.WriteAllText(SystemConfig, "<systemConfig><menu title=\"Main\"><button id=\"a\" text=\"Orders\"/></menu></systemConfig>");
        var act = StandInDevice.Launch(typeof(MainActivity).Assembly, new Dictionary<string, string> { ["changeSettings"] = "a.xml" });

        Assert.IsType<MainActivity>(act);
        var app = (App)Application.Current;
        Assert.Equal("P[a.xml", app.StartupAction);
        Assert.IsType<CBMainMenu>(((ContentPage)app.MainPage).Content);
        // More than two distinct pixel colours in the screenshot means something beyond a plain
        // background was drawn.
        using (var shot = SKBitmap.Decode(StandInDevice.Screenshot()))
            Assert.True(shot.Pixels.Distinct().Count() > 2, "the main menu is drawn");

        // Pause and resume keep the receiver balanced (unregistering twice throws); back does nothing.
        StandInDevice.Pause();
        StandInDevice.Resume();
        act.OnBackPressed();
        StandInDevice.RunPending();
        // After the pause, resume, back press and queued work, the same activity is still current,
        // so back neither closed nor replaced it.
        Assert.Same(act, StandInDevice.CurrentActivity);
    }

    /// <summary>
    /// Traced cases: a.xml with b.xml gives the P form taken from changeSettings; an empty
    /// changeSettings with b.xml falls through to T[b.xml, so an empty value counts as absent; with
    /// neither extra, StartupAction stays null.
    /// </summary>
    [Theory]
    [InlineData("a.xml", "b.xml", "P[a.xml")]
    [InlineData("", "b.xml", "T[b.xml")]
    [InlineData(null, null, null)]
    public void StartupActionPrefersChangeSettingsOverSessionSettings(string change, string session, string expected)
    {
        var extras = new Dictionary<string, string>();
        if (change != null) extras["changeSettings"] = change;
        if (session != null) extras["sessionSettings"] = session;
        // An empty dictionary is passed as null, so the third case launches with no extras at all.
        Assert.Equal(expected, Launch(extras.Count == 0 ? null : extras).StartupAction);
    }

    // Job 2: with no settings file, the permission asked for at start (1001) brings the initial file in.
    [Fact]
    public void InitialSettingsFileIsImportedAndSavedOncePermissionIsGranted()
    {
        WriteInitialFile();
        var s = Launch().AppSettings;

        // The initial file names no DebugPHP, so it keeps its default of false.
        Assert.Equal(new object[] { "10.0.0.5", "8080", "Depot", true, 2, false }, new object[] { s.ServerIPAddress, s.ServerPortNumber, s.ProjectName, s.UseHttps, s.RFIDDeviceIdx, s.DebugPHP });
        var lines = File.ReadAllLines(Settings);
        // The first lines saved are address, port and project, then Y for UseHttps and N on the
        // fifth line; the RFID index sits at index 9.
        Assert.Equal(new[] { "10.0.0.5", "8080", "Depot", "Y", "N" }, lines.Take(5));
        Assert.Equal("2", lines[9]);
    }

    [Fact]
    public void DeniedPermissionLeavesTheDefaults()
    {
        WriteInitialFile();
        // With the request refused, the initial file on disk is not imported and no settings file
        // is written.
        StandInDevice.PermissionAnswer = false;
        var s = Launch().AppSettings;

        Assert.Null(s.ServerIPAddress);
        Assert.Equal(-1, s.RFIDDeviceIdx);
        Assert.False(File.Exists(Settings));
    }

    [Fact]
    public void PermissionAlreadyGrantedImportsAtStart()
    {
        // This first launch, made with neither file present, only gets the permission granted. The
        // initial file is written afterwards, so the second launch imports it at start.
        Launch();
        WriteInitialFile();
        Assert.Equal("10.0.0.5", Launch().AppSettings.ServerIPAddress);
        Assert.True(File.Exists(Settings));
    }

    // Job 2: the permission granted at an earlier start lets the saved settings load.
    [Fact]
    public void SavedSettingsLoadAtStart()
    {
        Launch();
        // A four-line file is enough for the first lines to load and for Y to turn on UseHttps.
        File.WriteAllLines(Settings, new[] { "1.2.3.4", "80", "Own", "Y" });
        var s = Launch().AppSettings;
        Assert.Equal(new object[] { "1.2.3.4", "Own", true }, new object[] { s.ServerIPAddress, s.ProjectName, s.UseHttps });
    }

    [Fact]
    public void ExistingSettingsFileWinsOverTheInitialFile()
    {
        WriteInitialFile();
        File.WriteAllLines(Settings, new[] { "1.2.3.4", "80", "Own" });
        Assert.Equal("1.2.3.4", Launch().AppSettings.ServerIPAddress);
        Assert.Equal("1.2.3.4", File.ReadAllLines(Settings)[0]);
    }
}
