// Stand-in for Zebra's RFID SDK (Com.Zebra.Rfid.Api3; not available here): the device's readers and the tags in their range, set by the run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Com.Zebra.Rfid.Api3
{
    /// <summary>
    /// Holds the world that a run controls: the readers present, the tags in range, and
    /// per-operation failures that Check throws. AddReader and RemoveReader tell every attached
    /// handler. PressTrigger, ReleaseTrigger and LoseConnection raise a connected reader's events.
    /// Reset clears all four lists. Readers lists the added devices of its own transport, and
    /// RFIDReader ties one device's events, config and actions together.
    /// </summary>
    public static class RfidStandIn
    {
        public class Tag
        {
            public string Id;
            public short Rssi;
            public int SeenCount = 1;
            public short Distance;
        }

        public static readonly List<ReaderDevice> Devices = new List<ReaderDevice>();
        public static readonly List<Tag> TagsInRange = new List<Tag>();
        // Operation name ("Readers.ServiceSerial", "Connect", "Disconnect", "Inventory.Perform", "TagLocationing.Perform",
        // "SetDefaultConfigurations"...) -> the exception the SDK raises there.
        public static readonly Dictionary<string, Exception> Failures = new Dictionary<string, Exception>();
        internal static readonly List<Readers.IRFIDReaderEventHandler> Handlers = new List<Readers.IRFIDReaderEventHandler>();

        public static void Reset()
        {
            lock (Devices) Devices.Clear();
            lock (Handlers) Handlers.Clear();
            TagsInRange.Clear();
            Failures.Clear();
        }

        public static ReaderDevice AddReader(string name, string address, string hostName, ENUM_TRANSPORT transport, string model = "RFD8500", int powerLevels = 300)
        {
            var d = new ReaderDevice(name, address, transport, new RFIDReader(hostName, model, powerLevels));
            lock (Devices) Devices.Add(d);
            foreach (var h in AttachedHandlers()) h.RFIDReaderAppeared(d);
            return d;
        }

        public static void RemoveReader(ReaderDevice d)
        {
            lock (Devices) Devices.Remove(d);
            foreach (var h in AttachedHandlers()) h.RFIDReaderDisappeared(d);
        }

        public static void PressTrigger(ReaderDevice d) => d.RFIDReader.Trigger(HANDHELD_TRIGGER_EVENT_TYPE.HandheldTriggerPressed);

        public static void ReleaseTrigger(ReaderDevice d) => d.RFIDReader.Trigger(HANDHELD_TRIGGER_EVENT_TYPE.HandheldTriggerReleased);

        public static void LoseConnection(ReaderDevice d) => d.RFIDReader.Lost();

        static Readers.IRFIDReaderEventHandler[] AttachedHandlers()
        {
            lock (Handlers) return Handlers.ToArray();
        }

        internal static void Check(string operation)
        {
            if (Failures.TryGetValue(operation, out var e))
                throw e;
        }
    }

    public enum ENUM_TRANSPORT { ServiceSerial, Bluetooth }

    public class InvalidUsageException : Java.Lang.Exception
    {
        public InvalidUsageException(string message) : base(message) { }
    }

    public class OperationFailureException : Java.Lang.Exception
    {
        public OperationFailureException(string statusDescription) : base(statusDescription) { StatusDescription = statusDescription; }

        public string StatusDescription { get; }
    }

    public class Readers : Java.Lang.Object
    {
        readonly ENUM_TRANSPORT transport;

        public Readers(Android.Content.Context context, ENUM_TRANSPORT transport) { this.transport = transport; }

        public interface IRFIDReaderEventHandler
        {
            void RFIDReaderAppeared(ReaderDevice readerDevice);
            void RFIDReaderDisappeared(ReaderDevice readerDevice);
        }

        public static void Attach(IRFIDReaderEventHandler handler)
        {
            lock (RfidStandIn.Handlers) RfidStandIn.Handlers.Add(handler);
        }

        public IList<ReaderDevice> AvailableRFIDReaderList
        {
            get
            {
                RfidStandIn.Check("Readers." + transport);
                lock (RfidStandIn.Devices) return RfidStandIn.Devices.Where(d => d.Transport == transport).ToList();
            }
        }
    }

    public class ReaderDevice
    {
        internal ReaderDevice(string name, string address, ENUM_TRANSPORT transport, RFIDReader reader)
        {
            Name = name;
            Address = address;
            Transport = transport;
            RFIDReader = reader;
        }

        public string Name { get; }
        public string Address { get; }
        internal ENUM_TRANSPORT Transport { get; }
        public RFIDReader RFIDReader { get; }
    }

    public class RFIDReader
    {
        internal RFIDReader(string hostName, string model, int powerLevels)
        {
            HostName = hostName;
            ReaderCapabilities = new ReaderCapabilities(model, powerLevels);
            Actions = new Actions(this);
        }

        public string HostName { get; }
        public bool IsConnected { get; private set; }
        public Events Events { get; } = new Events();
        public Config Config { get; } = new Config();
        public ReaderCapabilities ReaderCapabilities { get; }
        public Actions Actions { get; }

        public void Connect()
        {
            RfidStandIn.Check("Connect");
            IsConnected = true;
        }

        public void Disconnect()
        {
            RfidStandIn.Check("Disconnect");
            IsConnected = false;
        }

        internal void Trigger(HANDHELD_TRIGGER_EVENT_TYPE type)
        {
            if (IsConnected)
                Events.Status("Handheld", new StatusEventData(STATUS_EVENT_TYPE.HandheldTriggerEvent) { HandheldTriggerEventData = new HandheldTriggerEventData { HandheldEvent = type } });
        }

        internal void Lost()
        {
            if (!IsConnected)
                return;
            IsConnected = false;
            Events.Status("ReaderDisconnect", new StatusEventData(STATUS_EVENT_TYPE.DisconnectionEvent));
        }
    }

    public class ReaderCapabilities
    {
        readonly int powerLevels;

        internal ReaderCapabilities(string model, int powerLevels)
        {
            ModelName = model;
            this.powerLevels = powerLevels;
        }

        public string ModelName { get; }

        // Transmit power levels in hundredths of a dBm, lowest first.
        public int[] GetTransmitPowerLevelValues() => Enumerable.Range(0, powerLevels).Select(i => i * 10).ToArray();
    }
}
