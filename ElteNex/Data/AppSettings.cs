/*
 * Server, project and device settings, plus the RFID and HID scanner switches that App reads once
 * at startup.
 */
namespace ElteNex.Data
{
    public class AppSettings
    {
        public string ServerIPAddress { get; set; }
        public string ServerPortNumber { get; set; }
        public string ProjectName { get; set; }
        public bool UseHttps { get; set; }
        public bool DebugPHP { get; set; }
        public string DeviceId { get; set; }
        public string Description { get; set; }
        public bool AllowSelfSignedCertificates { get; set; }
        public bool RFIDEnabled { get; set; }
        /// <summary>
        /// Holds -1 until RFIDController stores a reader index here through
        /// LastConnectedReaderIndex.
        /// </summary>
        public int RFIDDeviceIdx { get; set; } = -1;
        public bool HIDBarcodeScannerEnabled { get; set; }
    }
}
