/*
 * Plain data that the platform RFID code reports: a reader with its connection state, and one tag
 * read with its seen count, signal strength and memory bank data.
 */
namespace ElteNex.HardwareFeatures.RFID
{
    public class CBRFIDReader
    {
        public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, Error }

        public int Idx { get; set; }
        public string Name { get; set; }
        public string HostName { get; set; }
        public string Address { get; set; }
        public ConnectionState ConnectionStatus { get; set; }
    }

    /// <summary>
    /// IRFIDController.TagRead delivers these in batches, as a List.
    /// </summary>
    public class CBRFIDTagData
    {
        public string TagId { get; set; }
        public int TagSeenCount { get; set; }
        public string TimeStampAsString { get; set; }
        public int PeakRSSI { get; set; }
        public int OperationStatus { get; set; }
        public int OperationCode { get; set; }
        public int NumberOfWords { get; set; }
        public int MemoryBankDataOffset { get; set; }
        public int MemoryBankDataAllocatedSize { get; set; }
        public string MemoryBankData { get; set; }
        public int RelativeDistance { get; set; }
    }
}
