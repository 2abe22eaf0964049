using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElteNex.Data;
using ElteNex.HardwareFeatures.HIDBarcodeScanner;
using ElteNex.HardwareFeatures.IntentBasedScanning;
using ElteNex.HardwareFeatures.RFID;
using ElteNex.Shared;
using ElteNex.Views.MainMenu;
using Xamarin.Forms;

namespace ElteNex
{
    public class App : Application
    {
        public string StartupAction { get; }
        public AppSettings AppSettings { get; } = new AppSettings();
        public IntentBasedScannerController IntentBasedScannerController { get; } = new IntentBasedScannerController();
        public RFIDController RFIDController { get; }
        public HIDBarcodeScannerController HIDBarcodeScannerController { get; }

        /// <summary>
        /// Waits for the settings and the system config: their loads run on the thread pool, and
        /// MainPage must be set when the constructor returns.
        /// </summary>
        public App(string startupAction)
        {
            StartupAction = startupAction;
            var localize = DependencyService.Get<ILocalize>();
            localize.SetLocale(localize.GetCurrentCultureInfo());

            // 1: no settings file yet; 2: the storage permission was asked for (request 1001), and
            // MainActivity brings the answer to ReadInitialSettingsFile.
            var elteNex = DependencyService.Get<IElteNex>();
            if (elteNex.LoadAppSettings(AppSettings).Result == 1)
            {
                ReadInitialSettingsFile().Wait();
            }

            DependencyService.Get<IIntentBasedScannerControllerPlatformCode>().SetIntentBasedScannerController(IntentBasedScannerController);
            if (AppSettings.RFIDEnabled)
            {
                RFIDController = new RFIDController(AppSettings);
                RFIDController.Initialise();
            }
            if (AppSettings.HIDBarcodeScannerEnabled)
            {
                HIDBarcodeScannerController = new HIDBarcodeScannerController(AppSettings);
                HIDBarcodeScannerController.Initialise();
            }
            DependencyService.Get<IGlobalExceptionHandlerHelper>().SetGlobalExceptionHandlerListener(new GlobalExceptionHandlerListener());

            MainPage = new ContentPage { Content = CBMainMenu.FromSystemConfig(elteNex.LoadSystemConfig().Result) };
        }

        /// <summary>
        /// Imports Download/eltenexsettings.xml (an element per AppSettings property) and saves it,
        /// only when the storage permission is granted, the file is there and no settings file is.
        /// </summary>
        public async Task ReadInitialSettingsFile()
        {
            var elteNex = DependencyService.Get<IElteNex>();
            if (elteNex.LookForInitialSettingsFile() != 2 || await elteNex.LoadAppSettings(AppSettings) != 1)
            {
                return;
            }
            foreach (var element in XElement.Parse(elteNex.ReadInitialSettingsFile()).Elements())
            {
                var property = typeof(AppSettings).GetProperty(element.Name.LocalName);
                property?.SetValue(AppSettings, Convert.ChangeType(element.Value, property.PropertyType));
            }
            await elteNex.SaveAppSettings(AppSettings);
        }
    }
}
