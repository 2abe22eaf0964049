using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Com.Zebra.Rfid.Api3;
using ElteNex;
using ElteNex.HardwareFeatures.RFID;
using Xunit;
using static AppFiles;

public class RfidTests
{
    readonly List<string> log = new List<string>();
    readonly List<List<CBRFIDTagData>> reads = new List<List<CBRFIDTagData>>();
    App app;
    IRFIDControllerPlatformCode code;

    public RfidTests()
    {
        Android.StandInDevice.Reset();
        RfidStandIn.Reset();
        Directory.CreateDirectory(Path.GetDirectoryName(Settings));
        File.Delete(Settings);
    }

    static ReaderDevice Reader(string name, ENUM_TRANSPORT transport = ENUM_TRANSPORT.ServiceSerial, string model = "RFD8500") =>
        RfidStandIn.AddReader(name, "00:00:" + name, "host-" + name, transport, model, 200);

    // The app as users start it (the storage permission granted at a first start), with RFID enabled and the given
    // last reader index in its settings file.
    void Start(int savedIdx = -1, bool hid = false, int listed = -1)
    {
        Android.StandInDevice.Launch(typeof(ElteNex.Droid.MainActivity).Assembly);
        File.WriteAllLines(Settings, new[] { "10.0.0.1", "80", "p", "N", "N", "", "", "N", "Y", savedIdx.ToString(), hid ? "Y" : "N" });
        Android.StandInDevice.Launch(typeof(ElteNex.Droid.MainActivity).Assembly);
        app = (App)Xamarin.Forms.Application.Current;
        var rfid = app.RFIDController;
        code = rfid.PlatformCode;
        rfid.ConnectionStateChanged += r => Log($"state {r.Idx} {r.ConnectionStatus}");
        rfid.ErrorOccurred += (m, e) => Log($"error {m} {(e as OperationFailureException)?.StatusDescription}".Trim());
        rfid.ReaderAppeared += (i, r) => Log($"appeared {i} {r.Idx} {r.Name}");
        rfid.ReaderDisappeared += (i, r) => Log($"disappeared {i} {r.Name}");
        rfid.TriggerPressed += () => Log("pressed");
        rfid.TriggerReleased += () => Log("released");
        rfid.TagRead += tags => { lock (reads) reads.Add(tags); };
        if (listed >= 0)
            Until(() => Readers().Count == listed);
    }

    void Log(string s)
    {
        lock (log) log.Add(s);
    }

    string[] Logged()
    {
        lock (log) return log.ToArray();
    }

    List<CBRFIDReader> Readers()
    {
        var list = new List<CBRFIDReader>();
        for (var e = code.GetAvailableReadersList(); e.MoveNext();)
            list.Add(e.Current);
        return list;
    }

    // The platform code connects on the thread pool: wait, bounded, for what it reports.
    static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!Try(done))
        {
            Assert.True(clock.ElapsedMilliseconds < 10000, "timed out");
            Thread.Sleep(10);
        }
    }

    static bool Try(Func<bool> f)
    {
        try { return f(); }
        catch (Exception) { return false; }
    }

    void Connect(int idx)
    {
        Assert.True(code.ConnectToDeviceAsync(idx).Result);
        Until(() => Logged().Contains($"state {idx} Connected"));
    }

    [Theory]
    [InlineData(false, -1, "A,B", -1)]
    [InlineData(false, 1, "A,B", 1)]
    [InlineData(true, 0, "C", 0)]
    public void Discovery_ListsSerialElseBluetooth_AndReconnectsToSavedIndex(bool serialThrows, int savedIdx, string names, int connected)
    {
        var devices = new[] { Reader("A"), Reader("B"), Reader("C", ENUM_TRANSPORT.Bluetooth) };
        if (serialThrows)
            RfidStandIn.Failures["Readers.ServiceSerial"] = new InvalidUsageException("no serial service");
        Start(savedIdx);
        Until(() => string.Join(",", Readers().Select(r => r.Name)) == names);
        var list = Readers();
        Assert.Equal(Enumerable.Range(0, list.Count), list.Select(r => r.Idx));
        if (connected >= 0)
            Until(() => list[connected].ConnectionStatus == CBRFIDReader.ConnectionState.Connected);
        Assert.Equal(connected >= 0 ? list[connected].Name : null, devices.SingleOrDefault(d => d.RFIDReader.IsConnected)?.Name);
    }

    [Theory]
    [InlineData("RFD8500", BATCH_MODE.Disable, DYNAMIC_POWER_OPTIMIZATION.Disable)]
    [InlineData("MC3390R", BATCH_MODE.Auto, DYNAMIC_POWER_OPTIMIZATION.Enable)]
    public void Connect_ConfiguresReader_AndSavesIndex(string model, BATCH_MODE batch, DYNAMIC_POWER_OPTIMIZATION dpo)
    {
        Reader("A");
        var reader = Reader("B", model: model).RFIDReader;
        Start(listed: 2);
        Connect(1);
        Until(() => File.ReadAllLines(Settings)[9] == "1");
        Assert.Equal(1, app.AppSettings.RFIDDeviceIdx);
        Assert.Equal(new[] { "state 1 Connected" }, Logged());
        Assert.True(reader.IsConnected);
        var config = reader.Config;
        Assert.Equal(ENUM_TRIGGER_MODE.RfidMode, config.TriggerMode);
        Assert.Equal(199, config.Antennas.GetAntennaRfConfig(1).TransmitPowerIndex);
        var singulation = config.Antennas.GetSingulationControl(1);
        Assert.Equal(SESSION.SessionS0, singulation.Session);
        Assert.Equal(INVENTORY_STATE.InventoryStateA, singulation.Action.InventoryState);
        Assert.False(singulation.Action.PerformStateAwareSingulationAction);
        Assert.Equal(new[] { TAG_FIELD.PeakRssi, TAG_FIELD.TagSeenCount }, config.TagStorageSettings.TagFields);
        Assert.Equal(batch, config.BatchMode);
        Assert.Equal(dpo, config.DPOState);
    }

    [Theory]
    [InlineData(false, "state 0 Error|error Connection Failed Reader busy")]
    [InlineData(true, "state 0 Error")]
    public void Connect_OutOfRangeOrFailing(bool invalidUsage, string expected)
    {
        var reader = Reader("A").RFIDReader;
        Start(listed: 1);
        var result = code.ConnectToDeviceAsync(1);
        Assert.False(result.Result);
        Assert.Equal(ConnectToDeviceResults.ERROR_CODE.IndexOutOfBounds, result.ErrorCode);
        RfidStandIn.Failures["Connect"] = invalidUsage ? (Exception)new InvalidUsageException("not paired") : new OperationFailureException("Reader busy");
        Assert.True(code.ConnectToDeviceAsync(0).Result);
        Until(() => Logged().Length == expected.Split('|').Length);
        Thread.Sleep(100); // and nothing more follows
        Assert.Equal(expected.Split('|'), Logged());
        Assert.False(reader.IsConnected);
        Assert.Equal("-1", File.ReadAllLines(Settings)[9]);
    }

    [Fact]
    public void ConnectedReader_Trigger_LostConnection_Disconnect()
    {
        var a = Reader("A");
        var b = Reader("B");
        Start(listed: 2);
        Connect(0);
        RfidStandIn.PressTrigger(a);
        RfidStandIn.ReleaseTrigger(a);
        RfidStandIn.LoseConnection(a);
        Assert.Equal(new[] { "state 0 Connected", "pressed", "released", "state 0 Error", "error Reader Disconnected" }, Logged());
        Assert.False(code.StopInventoryScan());
        Connect(1);
        code.DisconnectFromDeviceAsync(1);
        Assert.Equal("state 1 Disconnected", Logged().Last());
        Assert.False(b.RFIDReader.IsConnected);
    }

    [Fact]
    public void InventoryAndLocate_ReadTagsInRange()
    {
        Reader("A");
        Start(listed: 1);
        Connect(0);
        for (int i = 0; i < 150; i++)
            RfidStandIn.TagsInRange.Add(new RfidStandIn.Tag { Id = "E2" + i.ToString("D4"), Rssi = (short)(-40 - i % 20), SeenCount = 3, Distance = (short)i });
        Assert.True(code.StartInventoryScan());
        Assert.Equal(new[] { 100, 50 }, reads.Select(r => r.Count));
        var tag = reads[1][0];
        Assert.Equal(("E20100", -40, 3, -1, -1, (string)null), (tag.TagId, tag.PeakRSSI, tag.TagSeenCount, tag.RelativeDistance, tag.OperationStatus, tag.TimeStampAsString));
        Assert.True(code.StopInventoryScan());
        reads.Clear();
        Assert.True(code.StartProximityScan("E20042"));
        Assert.Equal(("E20042", 42), (reads.Single().Single().TagId, reads.Single().Single().RelativeDistance));
        Assert.True(code.StopProximityScan());
        RfidStandIn.Failures["Inventory.Perform"] = new OperationFailureException("Region not set");
        Assert.False(code.StartInventoryScan());
        Assert.Equal("error Error Starting Inventory Scan Region not set", Logged().Last());
    }

    [Fact]
    public void ReadersAppearingAndDisappearing_KeepTheirListPosition()
    {
        var a = Reader("A");
        Reader("B");
        Start(listed: 2);
        var c = Reader("C", ENUM_TRANSPORT.Bluetooth);
        RfidStandIn.RemoveReader(c);
        RfidStandIn.RemoveReader(a);
        Assert.Equal(new[] { "appeared 2 2 C", "disappeared 2 C", "disappeared 0 A" }, Logged());
        Assert.Equal(("B", 0), (Readers().Single().Name, Readers().Single().Idx));
        Connect(0);
    }

    [Fact]
    public void HidScanner_ReportedUnsupported_ConnectsToNothing()
    {
        Start(hid: true);
        Assert.False(app.HIDBarcodeScannerController.Connected);
    }
}
