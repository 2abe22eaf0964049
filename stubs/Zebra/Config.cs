// Stand-in for Zebra's RFID SDK (Com.Zebra.Rfid.Api3; not available here): a reader's configuration.
using System;
using System.Linq;

namespace Com.Zebra.Rfid.Api3
{
    /// <summary>
    /// Keeps a reader's settings in memory. Getters hand out copies of the single antenna's RF and
    /// singulation settings. SetDefaultConfigurations, which can be made to throw through
    /// RfidStandIn.Failures, copies the given settings and tag fields back in, so an edit to a copy
    /// counts only once it is handed back.
    /// </summary>
    public enum ENUM_TRIGGER_MODE { BarcodeMode, RfidMode }
    public enum SESSION { SessionS0, SessionS1 }
    public enum INVENTORY_STATE { InventoryStateA, InventoryStateAbFlip }
    public enum TAG_FIELD { PeakRssi, TagSeenCount, LastSeenTimeStamp }
    public enum BATCH_MODE { Auto, Disable }
    public enum DYNAMIC_POWER_OPTIMIZATION { Enable, Disable }

    public class Config
    {
        public ENUM_TRIGGER_MODE TriggerMode { get; private set; }
        public Antennas Antennas { get; } = new Antennas();
        internal TAG_FIELD[] TagFields { get; private set; } = (TAG_FIELD[])Enum.GetValues(typeof(TAG_FIELD));
        public BATCH_MODE BatchMode { get; private set; }
        public DYNAMIC_POWER_OPTIMIZATION DPOState { get; set; }

        // The reader's settings; changes take effect when handed back to SetDefaultConfigurations.
        public TagStorageSettings TagStorageSettings => new TagStorageSettings { TagFields = TagFields };

        public void SetTriggerMode(ENUM_TRIGGER_MODE mode, bool persist) => TriggerMode = mode;

        public void SetBatchMode(BATCH_MODE mode) => BatchMode = mode;

        public void SetDefaultConfigurations(Antennas.AntennaRfConfig rfConfig, Antennas.SingulationControl singulation, TagStorageSettings tagStorage, bool persist, bool setTriggers, object beeperVolume)
        {
            RfidStandIn.Check("SetDefaultConfigurations");
            Antennas.RfConfig = rfConfig.Copy();
            Antennas.Singulation = singulation.Copy();
            TagFields = tagStorage.TagFields.ToArray();
        }
    }

    public class TagStorageSettings
    {
        public TAG_FIELD[] TagFields { get; internal set; }

        public void SetTagFields(TAG_FIELD[] fields) => TagFields = fields;
    }

    // One antenna, as on a handheld reader.
    public class Antennas
    {
        internal AntennaRfConfig RfConfig = new AntennaRfConfig();
        internal SingulationControl Singulation = new SingulationControl();

        public AntennaRfConfig GetAntennaRfConfig(int antennaId) => RfConfig.Copy();

        public SingulationControl GetSingulationControl(int antennaId) => Singulation.Copy();

        public class AntennaRfConfig
        {
            public long RfModeTableIndex { get; private set; }
            public int TransmitPowerIndex { get; set; }

            public void SetrfModeTableIndex(long index) => RfModeTableIndex = index;

            internal AntennaRfConfig Copy() => (AntennaRfConfig)MemberwiseClone();
        }

        public class SingulationControl
        {
            public SESSION Session { get; set; } = SESSION.SessionS1;
            public SingulationAction Action { get; private set; } = new SingulationAction();

            internal SingulationControl Copy()
            {
                var c = (SingulationControl)MemberwiseClone();
                c.Action = Action.Copy();
                return c;
            }
        }

        public class SingulationAction
        {
            public INVENTORY_STATE InventoryState { get; set; } = INVENTORY_STATE.InventoryStateAbFlip;
            public bool PerformStateAwareSingulationAction { get; private set; } = true;

            public void SetPerformStateAwareSingulationAction(bool on) => PerformStateAwareSingulationAction = on;

            internal SingulationAction Copy() => (SingulationAction)MemberwiseClone();
        }
    }
}
