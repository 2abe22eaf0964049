// Stand-in for Zebra's RFID SDK (Com.Zebra.Rfid.Api3; not available here): a reader's actions and the events it raises.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Com.Zebra.Rfid.Api3
{
    /// <summary>
    /// Imitates the reader's operations and events on the caller's thread. Inventory and
    /// TagLocationing each start an operation, run one round over RfidStandIn.TagsInRange, and stop
    /// on request. Events passes status and read events to the added listeners, but only for the
    /// kinds switched on through its setters. A round queues the tags it finds, with only the
    /// fields chosen in Config filled in, and keeps raising read events while listeners drain the
    /// queue through GetReadTags. Stop reports the rounds, the tags and the elapsed microseconds.
    /// </summary>
    public enum STATUS_EVENT_TYPE { HandheldTriggerEvent, InventoryStartEvent, InventoryStopEvent, OperationEndSummaryEvent, DisconnectionEvent }
    public enum HANDHELD_TRIGGER_EVENT_TYPE { HandheldTriggerPressed, HandheldTriggerReleased }

    public interface IRfidEventsListener
    {
        void EventReadNotify(RfidReadEvents readEvent);
        void EventStatusNotify(RfidStatusEvents rfidStatusEvents);
    }

    public class RfidReadEvents { }

    public class RfidStatusEvents
    {
        public StatusEventData StatusEventData { get; internal set; }
    }

    public class StatusEventData
    {
        internal StatusEventData(STATUS_EVENT_TYPE type) { StatusEventType = type; }

        public STATUS_EVENT_TYPE StatusEventType { get; }
        public HandheldTriggerEventData HandheldTriggerEventData { get; internal set; }
        public OperationEndSummaryData OperationEndSummaryData { get; internal set; }
    }

    public class HandheldTriggerEventData
    {
        public HANDHELD_TRIGGER_EVENT_TYPE HandheldEvent { get; internal set; }
    }

    public class OperationEndSummaryData
    {
        public int TotalRounds { get; internal set; }
        public int TotalTags { get; internal set; }
        public long TotalTimeuS { get; internal set; }
    }

    public class Events
    {
        readonly List<IRfidEventsListener> listeners = new List<IRfidEventsListener>();
        readonly HashSet<string> enabled = new HashSet<string>();

        public void AddEventsListener(IRfidEventsListener listener)
        {
            if (!listeners.Contains(listener))
                listeners.Add(listener);
        }

        public void SetHandheldEvent(bool on) => Set("Handheld", on);
        public void SetTagReadEvent(bool on) => Set("TagRead", on);
        public void SetAttachTagDataWithReadEvent(bool on) => Set("AttachTagData", on);
        public void SetInventoryStartEvent(bool on) => Set("InventoryStart", on);
        public void SetInventoryStopEvent(bool on) => Set("InventoryStop", on);
        public void SetOperationEndSummaryEvent(bool on) => Set("OperationEndSummary", on);
        public void SetReaderDisconnectEvent(bool on) => Set("ReaderDisconnect", on);

        bool IsEnabled(string name) => enabled.Contains(name);

        void Set(string name, bool on)
        {
            if (on) enabled.Add(name);
            else enabled.Remove(name);
        }

        internal void Status(string name, StatusEventData data)
        {
            if (IsEnabled(name))
                foreach (var l in listeners.ToArray()) l.EventStatusNotify(new RfidStatusEvents { StatusEventData = data });
        }

        internal void Read()
        {
            if (IsEnabled("TagRead"))
                foreach (var l in listeners.ToArray()) l.EventReadNotify(new RfidReadEvents());
        }
    }

    public class ACCESS_OPERATION_STATUS { public int Ordinal { get; } }
    public class ACCESS_OPERATION_CODE { public int Ordinal { get; } }

    public class SYSTEMTIME
    {
        readonly DateTime time;

        internal SYSTEMTIME(DateTime time) { this.time = time; }

        public string ConvertTimetoString() => time.ToString("yyyy-MM-dd HH:mm:ss.fff");
    }

    public class LocationInfo
    {
        public short RelativeDistance { get; internal set; }
    }

    // Only the fields asked for through TagStorageSettings are filled; no access operations are done, so OpStatus,
    // OpCode and the memory bank data stay empty.
    public class TagData
    {
        public string TagID { get; internal set; }
        public short PeakRSSI { get; internal set; }
        public int TagSeenCount { get; internal set; }
        public SYSTEMTIME TagEventTimeStamp { get; internal set; }
        public LocationInfo LocationInfo { get; internal set; }
        public ACCESS_OPERATION_STATUS OpStatus { get; }
        public ACCESS_OPERATION_CODE OpCode { get; }
        public short NumberOfWords { get; }
        public int MemoryBankDataOffset { get; }
        public int MemoryBankDataAllocatedSize { get; }
        public string MemoryBankData { get; }
    }

    public class Actions
    {
        readonly RFIDReader reader;
        readonly List<TagData> readTags = new List<TagData>();
        readonly Stopwatch operation = new Stopwatch();
        int rounds, tags;

        internal Actions(RFIDReader reader)
        {
            this.reader = reader;
            Inventory = new Inventory(this);
            TagLocationing = new TagLocationing(this);
        }

        public Inventory Inventory { get; }
        public TagLocationing TagLocationing { get; }

        // Hands at most count of the tags read so far, oldest first; null when none is waiting.
        public TagData[] GetReadTags(int count)
        {
            lock (readTags)
            {
                var r = readTags.Take(count).ToArray();
                readTags.RemoveRange(0, r.Length);
                return r.Length == 0 ? null : r;
            }
        }

        internal void Start(string operationName)
        {
            RfidStandIn.Check(operationName);
            rounds = tags = 0;
            operation.Restart();
            reader.Events.Status("InventoryStart", new StatusEventData(STATUS_EVENT_TYPE.InventoryStartEvent));
        }

        // One round over the tags in range (those matching tagId when locating); read events follow while tags wait
        // and the listeners take some.
        internal void Round(string tagId)
        {
            var fields = reader.Config.TagFields;
            var found = RfidStandIn.TagsInRange.ToArray().Where(t => tagId == null || t.Id == tagId).Select(t => new TagData
            {
                TagID = t.Id,
                PeakRSSI = fields.Contains(TAG_FIELD.PeakRssi) ? t.Rssi : (short)0,
                TagSeenCount = fields.Contains(TAG_FIELD.TagSeenCount) ? t.SeenCount : 0,
                TagEventTimeStamp = fields.Contains(TAG_FIELD.LastSeenTimeStamp) ? new SYSTEMTIME(DateTime.Now) : null,
                LocationInfo = tagId == null ? null : new LocationInfo { RelativeDistance = t.Distance }
            }).ToArray();
            rounds++;
            tags += found.Length;
            int waiting;
            lock (readTags)
            {
                readTags.AddRange(found);
                waiting = readTags.Count;
            }
            while (waiting > 0)
            {
                reader.Events.Read();
                int left;
                lock (readTags) left = readTags.Count;
                if (left == waiting)
                    break;
                waiting = left;
            }
        }

        internal void Stop(string operationName)
        {
            RfidStandIn.Check(operationName);
            operation.Stop();
            reader.Events.Status("InventoryStop", new StatusEventData(STATUS_EVENT_TYPE.InventoryStopEvent));
            reader.Events.Status("OperationEndSummary", new StatusEventData(STATUS_EVENT_TYPE.OperationEndSummaryEvent)
            {
                OperationEndSummaryData = new OperationEndSummaryData { TotalRounds = rounds, TotalTags = tags, TotalTimeuS = operation.ElapsedTicks * 1000000 / Stopwatch.Frequency }
            });
        }
    }

    public class Inventory
    {
        readonly Actions actions;

        internal Inventory(Actions actions) { this.actions = actions; }

        public void Perform()
        {
            actions.Start("Inventory.Perform");
            actions.Round(null);
        }

        public void Stop() => actions.Stop("Inventory.Stop");
    }

    public class TagLocationing
    {
        readonly Actions actions;

        internal TagLocationing(Actions actions) { this.actions = actions; }

        public void Perform(string tagId, string tagMask, object antennaInfo)
        {
            actions.Start("TagLocationing.Perform");
            actions.Round(tagId);
        }

        public void Stop() => actions.Stop("TagLocationing.Stop");
    }
}
