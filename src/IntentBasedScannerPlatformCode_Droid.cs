using ElteNex.HardwareFeatures.IntentBasedScanning;

namespace ElteNex.Droid
{
    public class IntentBasedScannerPlatformCode_Droid : IIntentBasedScannerControllerPlatformCode
    {
        public void SetIntentBasedScannerController(IIntentBasedScannerController controller)
        {
            MainActivity.Instance.IntentBasedScannerController = controller;
        }
    }
}
