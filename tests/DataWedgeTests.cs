/*
 * Launches MainActivity with a chosen DataWedge version after deleting settings.txt and
 * systemConfig.xml, so the app starts without them. The tests then drive it through the DataWedge
 * helper and ICBTransactionPlatformCode. Scans are checked at the app's
 * IntentBasedScannerController, commands by the last entry in DataWedge.Results, and orientation
 * by RequestedOrientation and GetDefaultOrientation.
 */
using System.Collections.Generic;
using System.IO;
using Android;
using Android.Content.PM;
using ElteNex.Droid;
using ElteNex.TransactionControls;
using Xunit;

// Jobs 4-7: DataWedge scans, version and scanner status, enabling / disabling scanning, orientation.
public class DataWedgeTests
{
    static MainActivity Launch(string version = "6.3.41")
    {
        StandInDevice.Reset();
        var personal = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        File.Delete(Path.Combine(personal, "settings.txt"));
        File.Delete(Path.Combine(personal, "systemConfig.xml"));
        // Set before Launch so any version query the app makes while starting sees it.
        DataWedge.Version = version;
        return (MainActivity)StandInDevice.Launch(typeof(MainActivity).Assembly);
    }

    static ICBTransactionPlatformCode Platform => Xamarin.Forms.DependencyService.Get<ICBTransactionPlatformCode>();

    [Fact]
    public void ScanReachesTheAppsControllerOnlyWhileResumed()
    {
        var act = Launch();
        var scans = new List<string>();
        ((ElteNex.App)Xamarin.Forms.Application.Current).IntentBasedScannerController.ScanReceived += scans.Add;

        DataWedge.Scan("4006381333931");
        // A scan sent while paused is dropped rather than queued, since it never shows up after
        // Resume.
        StandInDevice.Pause();
        DataWedge.Scan("while paused");
        StandInDevice.Resume();
        // The second argument is a label type; only the data string reaches ScanReceived.
        DataWedge.Scan("ABC-1", "LABEL-TYPE-QRCODE");
        // With the activity's controller cleared, later scans reach no handler.
        act.IntentBasedScannerController = null;
        DataWedge.Scan("no controller");

        Assert.Equal(new[] { "4006381333931", "ABC-1" }, scans);
    }

    // Below 6.3 DataWedge does not answer GET_VERSION_INFO, so the version stays 0 and the oldest form is sent.
    [Theory]
    [InlineData("6.2.10", 0L, "com.symbol.datawedge.api.ACTION_SCANNERINPUTPLUGIN", "com.symbol.datawedge.api.EXTRA_PARAMETER")]
    [InlineData("6.3.41", 6003041L, "com.symbol.datawedge.api.ACTION", "com.symbol.datawedge.api.SCANNER_INPUT_PLUGIN")]
    [InlineData("6.9.2", 6009002L, "com.symbol.datawedge.api.ACTION", "SEND_RESULT")]
    public void VersionPicksTheCommandFormThatDisablesAndEnablesTheScanner(string version, long number, string action, string extra)
    {
        var act = Launch(version);
        // Version a.b.c is packed as a*1000000 + b*1000 + c, so 6.3.41 gives 6003041 and 6.9.2
        // gives 6009002.
        Assert.Equal(number, act.DataWedgeVersion);

        Platform.DisableScanning();
        // The command is queued, so RunPending must run before Results holds it.
        StandInDevice.RunPending();
        var sent = DataWedge.Results[DataWedge.Results.Count - 1];
        Assert.Equal(action, sent.Action);
        Assert.True(sent.HasExtra(extra));
        Assert.False(DataWedge.ScannerEnabled);

        Platform.EnableScanning();
        StandInDevice.RunPending();
        Assert.True(DataWedge.ScannerEnabled);
    }

    [Theory]
    [InlineData("WAITING", true)]
    [InlineData("SCANNING", true)]
    [InlineData("DISABLED", false)]
    public void ScannerStatusNotificationSetsOkToSuspend(string status, bool okToSuspend)
    {
        var act = Launch();
        // Starting from the opposite value shows the notification itself set the flag.
        act.DataWedgeScannerIsOkToSuspend = !okToSuspend;
        DataWedge.NotifyStatus(status);
        Assert.Equal(okToSuspend, act.DataWedgeScannerIsOkToSuspend);
    }

    // Starts locked to landscape; only the exact "Portrait" / "Landscape" lock, anything else unlocks.
    [Theory]
    [InlineData("Portrait", ScreenOrientation.Portrait, "Portrait", "Portrait")]
    [InlineData("Landscape", ScreenOrientation.Landscape, "Landscape", "Landscape")]
    [InlineData("portrait", ScreenOrientation.Unspecified, "Landscape", "Portrait")]
    public void LockOrientationAndReadItAfterARotation(string lockTo, ScreenOrientation requested, string now, string afterRotation)
    {
        var act = Launch();
        // Locking to Landscape first fixes the starting state, because a wrongly cased name
        // unlocks and leaves the screen as it was.
        Platform.LockOrientation("Landscape");
        Platform.LockOrientation(lockTo);
        Assert.Equal(requested, act.RequestedOrientation);
        Assert.Equal(now, Platform.GetDefaultOrientation());

        // After a rotation an unlocked screen turns Portrait, while a locked one keeps its
        // orientation.
        StandInDevice.Rotate();
        Assert.Equal(afterRotation, Platform.GetDefaultOrientation());
    }
}
