/*
 * HID barcode scanning placeholder for Android. It reports the feature as unsupported, enable and
 * disable both return false, connecting returns null instead of a task, and initialising or
 * disconnecting does nothing.
 */
using System.Threading.Tasks;
using ElteNex.HardwareFeatures.HIDBarcodeScanner;

[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.HIDBarcodeScannerPlatformCode_Droid))]
namespace ElteNex.Droid
{
    public class HIDBarcodeScannerPlatformCode_Droid : IHIDBarcodeScannerControllerPlatformCode
    {

        #region IHIDBarcodeScannerControllerPlatformCode Members

        public bool HIDBarcodeScanningSupported => false;

        public Task<ConnectToDeviceResults> ConnectToDefaultDeviceAsync()
        {
            return null;
        }

        public bool DisableScanning()
        {
            return false;
        }

        public void DisconnectFromDevice()
        {
                        
        }

        public bool EnableScanning()
        {
            return false;
        }

        public void Initialise(IHIDBarcodeScannerController parentController)
        {
                        
        }
        #endregion
    }
}
