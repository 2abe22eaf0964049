using System;

namespace ElteNex.HardwareFeatures.IntentBasedScanning
{
    public interface IIntentBasedScannerController
    {
        void ScanDataReceived(string data);
    }

    public interface IIntentBasedScannerControllerPlatformCode
    {
        void SetIntentBasedScannerController(IIntentBasedScannerController controller);
    }

    /// <summary>Passes the data of each scan that the platform code delivers on to its subscribers.</summary>
    public class IntentBasedScannerController : IIntentBasedScannerController
    {
        public event Action<string> ScanReceived;

        public void ScanDataReceived(string data)
        {
            ScanReceived?.Invoke(data);
        }
    }
}
