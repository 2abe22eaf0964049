/*
 * Links the shared code to the platform's HID barcode support and connects to its default scanner.
 * App creates the controller only when HIDBarcodeScannerEnabled is set, then calls Initialise
 * once. The platform code receives this controller before the support check. Connected is filled
 * in later, when the connect task finishes.
 */
using System.Threading.Tasks;
using ElteNex.Data;
using Xamarin.Forms;

namespace ElteNex.HardwareFeatures.HIDBarcodeScanner
{
    public interface IHIDBarcodeScannerControllerPlatformCode
    {
        bool HIDBarcodeScanningSupported { get; }
        void Initialise(IHIDBarcodeScannerController parentController);
        Task<ConnectToDeviceResults> ConnectToDefaultDeviceAsync();
    }

    public interface IHIDBarcodeScannerController { }

    // Connects to the platform's default HID scanner when the platform supports one.
    public class HIDBarcodeScannerController : IHIDBarcodeScannerController
    {
        public HIDBarcodeScannerController(AppSettings settings) { }

        public bool Connected { get; private set; }

        public void Initialise()
        {
            var platformCode = DependencyService.Get<IHIDBarcodeScannerControllerPlatformCode>();
            platformCode.Initialise(this);
            // When scanning is unsupported, Connected stays false. Otherwise Connected is set in
            // the task's continuation, which can run on another thread after Initialise has
            // returned.
            if (platformCode.HIDBarcodeScanningSupported)
                platformCode.ConnectToDefaultDeviceAsync().ContinueWith(t => Connected = t.Result.Result);
        }
    }
}
