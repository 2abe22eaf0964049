/*
 * Registered as a Xamarin.Forms dependency, it hands the shared scanner controller to the running
 * MainActivity instance, which stores it in IntentBasedScannerController.
 */
using ElteNex.HardwareFeatures.IntentBasedScanning;

[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.IntentBasedScannerPlatformCode_Droid))]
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
