using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Android.OS;
using Android.App;
using Android.Content;


namespace ElteNex.Droid
{
    /// <summary>
    /// The first filter's action must match the Intent Output Action in the DataWedge profile, or
    /// scans never reach this receiver.
    /// </summary>
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new string[] { "com.garvavan.cbappsscan", Intent.CategoryDefault } )]     // This is the CUSTOM intent that we create (user will define this)
    [IntentFilter(new string[] { CBBroadcastReceiver.datawedgeIntentNotificationAction, Intent.CategoryDefault })]
    [IntentFilter(new string[] { CBBroadcastReceiver.datawedgeIntentResultAction, Intent.CategoryDefault })]
	public class CBBroadcastReceiver : BroadcastReceiver
	{
        public delegate void ScanReceivedHandler(string value);

        public event ScanReceivedHandler OnScanReceived;

        const string datawedgeIntentKeySource = "com.symbol.datawedge.source";
        const string datawedgeIntentKeyLabelType = "com.symbol.datawedge.label_type";
        const string datawedgeIntentKeyData = "com.symbol.datawedge.data_string";
        public const string datawedgeIntentResultAction = "com.symbol.datawedge.api.RESULT_ACTION";
        public const string datawedgeIntentNotificationAction = "com.symbol.datawedge.api.NOTIFICATION_ACTION";

        public const string datawedgeSuspendScannerAction = "com.garvavan.jalvator.suspendscanner";
        public const string datawedgeResumeScannerAction = "com.garvavan.jalvator.resumescanner";


        public override void OnReceive(Context context, Intent intent)
        {
            Bundle appData = intent.Extras;
            string action = intent.Action;
            var keyNames = appData.KeySet();

            // These checks are separate ifs, not else-ifs, so a RESULT_ACTION broadcast also falls
            // through to the extra-key checks below.
            if (action == "com.garvavan.cbappsscan")
            {
                // This is the CUSTOM Intent that the user define in their DataWedge profile
                //  (in the Intent Output Action field for Intent Based Scanning)
                ProcessIntentBasedScan(context, intent);
            }



            if (action == datawedgeIntentNotificationAction)
            {
                // This is a DataWedge API notification (i.e. indicating scanner is ready to be suspended)
                //  (DataWedge is indicating that SCANNERREADY == Y and ScannerSuspended == N so that
                //  the app could suspend the scanner if it wanted to)
                ProcessNotificationAction(context, intent);
            }



            if (action == datawedgeIntentResultAction)
            {
                // This is a DataWedge API RESULT broadcast. These are all the same, they are not unique,
                //  so we have to check the Bundle extra for who the RESULT belongs to
                ProcessSuspendResumeScannerResponse(context, intent);
            }



            // Version, profile list and config replies all arrive on the shared RESULT_ACTION and
            // are told apart only by which extra key they carry.
            if (keyNames.Contains("com.symbol.datawedge.api.RESULT_GET_VERSION_INFO"))
            {
                // Got a response from DW about its version
                ProcessVersionInfo(context, intent);
            }

            if (keyNames.Contains("com.symbol.datawedge.api.RESULT_GET_PROFILES_LIST"))
            {
                // Got a response from DW to get profile names
                ProcessProfilesList(context, intent);
            }

            if (keyNames.Contains("com.symbol.datawedge.api.RESULT_GET_CONFIG"))
            {
                // Got a response from DW to get profile info
                ProcessConfigInfo(context, intent);
            }
        }


        private void ProcessIntentBasedScan(Context context, Intent intent)
        {
            string theScannerSource = intent.GetStringExtra(datawedgeIntentKeySource);
            string theBarcodeData = intent.GetStringExtra(datawedgeIntentKeyData);
            string theSymbology = intent.GetStringExtra(datawedgeIntentKeyLabelType);

            // Subscribers get only the data string, which is null when the extra is absent; with
            // no subscriber the scan is dropped.
            OnScanReceived?.Invoke(theBarcodeData);
        }


        private void ProcessNotificationAction(Context context, Intent intent)
        {
            if (intent.HasExtra("com.symbol.datawedge.api.NOTIFICATION"))
            {
                Bundle b = intent.GetBundleExtra("com.symbol.datawedge.api.NOTIFICATION");

                string NOTIFICATION_TYPE = b.GetString("NOTIFICATION_TYPE");
                if (NOTIFICATION_TYPE == "SCANNER_STATUS")
                {
                    // Scanner has been ENABLED, or DISABLED, and maybe SUSPENDED or SCANNING
                    string status = b.GetString("STATUS");
                    // Only WAITING or SCANNING counts as ready to suspend; any other status,
                    // including a missing one, clears the flag.
                    bool isScannerWaitingOrScanning = false;
                    if (status == "WAITING" || status == "SCANNING")
                        isScannerWaitingOrScanning = true;

                    // The flag is stored on the activity singleton, so the latest SCANNER_STATUS
                    // notification always overwrites the previous one.
                    MainActivity.Instance.DataWedgeScannerIsOkToSuspend = isScannerWaitingOrScanning;
                }
            }
        }


        private void ProcessSuspendResumeScannerResponse(Context context, Intent intent)
        {
            Bundle b = intent.Extras;
            if (b != null)
            {
                string COMMAND_IDENTIFIER = b.GetString("COMMAND_IDENTIFIER");
                // RESULT broadcasts are shared by every DataWedge command, so only replies tagged
                // with our suspend or resume identifier are handled here.
                if (COMMAND_IDENTIFIER == datawedgeSuspendScannerAction || COMMAND_IDENTIFIER == datawedgeResumeScannerAction)
                {
                    string RESULT = b.GetString("RESULT");
                    string COMMAND = b.GetString("COMMAND");
                    if (RESULT == "FAILURE")
                    {
                        // Only when Result=FAILURE will there possibly exist an extra bundle called "RESULT_INFO"
                        // This bundle will then contain another bundle which for this particular BROADCAST RESULT
                        // MIGHT contain an additional bundle for RESULT_INFO that will contain reason information
                        // for why your command failed... The only way to know for sure, is to examine what command
                        // you sent and what the response is...
                        Bundle resultInfo = b.GetBundle("RESULT_INFO");
                        if (resultInfo != null)
                        {
                            string resultCode = resultInfo.GetString("RESULT_CODE");
                        }
                    }
                }
            }
        }


        private void ProcessVersionInfo(Context context, Intent intent)
        {
            string[] DataWedgeVersion = { "" };

            Bundle versionInfo = intent.GetBundleExtra("com.symbol.datawedge.api.RESULT_GET_VERSION_INFO");
            string DW = versionInfo.GetString("DATAWEDGE");
            string BarcodeScanning = versionInfo.GetString("BARCODE_SCANNING");
            string DecoderLibrary = versionInfo.GetString("DECODER_LIBRARY");
            if (versionInfo.ContainsKey("SCANNER_FIRMWARE"))
            {
                string[] scannerFirmware = versionInfo.GetStringArray("SCANNER_FIRMWARE");
            }

            if (versionInfo.ContainsKey("SIMULSCAN"))
            {
                string simulScan = versionInfo.GetString("SIMULSCAN");
            }

            // -1 is what the activity receives when DataWedge reports no version or an empty one.
            long datawedgeVersion = -1;

            if (!string.IsNullOrEmpty(DW))
            {
                // Missing parts default to "0", so "7.2" parses as 7.2.0, and parts past the third
                // are ignored. Each part used must be all digits or int.Parse throws.
                string[] versionParts = { "0", "0", "0" };
                String[] part = DW.Split('.');
                if (part != null)
                {
                    if (part.Length >= 1)
                        versionParts[0] = (part[0]);
                    if (part.Length >= 2)
                        versionParts[1] = (part[1]);
                    if (part.Length >= 3)
                        versionParts[2] = (part[2]);
                }

                int major = int.Parse(versionParts[0]);
                int minor = int.Parse(versionParts[1]);
                int bld = int.Parse(versionParts[2]);

                // Packs the version into one comparable number, e.g. "6.7.48" becomes 6,007,048.
                // Ordering holds only while minor and build stay below 1000.
                datawedgeVersion = bld + (minor * 1000) + (major * 1000000);
            }
            // This is always written, so a reply without a usable version resets the stored value
            // to -1.
            MainActivity.Instance.DataWedgeVersion = datawedgeVersion;
        }
        
        private void ProcessProfilesList(Context context, Intent intent)
        {
            if (intent.HasExtra("com.symbol.datawedge.api.RESULT_GET_PROFILES_LIST"))
            {
                string[] profiles = intent.GetStringArrayExtra("com.symbol.datawedge.api.RESULT_GET_PROFILES_LIST");
            }
        }

        private void ProcessConfigInfo(Context context, Intent intent)
        {
            Bundle profileConfigBundle = intent.GetBundleExtra("com.symbol.datawedge.api.RESULT_GET_CONFIG");
            // A missing or empty config bundle is skipped silently.
            if (profileConfigBundle != null)
            {
                if (!profileConfigBundle.IsEmpty)
                {
                    string PROFILE_NAME = profileConfigBundle.GetString("PROFILE_NAME");
                    string PROFILE_ENABLED = profileConfigBundle.GetString("PROFILE_ENABLED");

                    var keyNames = profileConfigBundle.KeySet();

                    IList appListArray = profileConfigBundle.GetParcelableArrayList("APP_LIST");
                    if (appListArray != null)
                    {				
                        foreach (var apps in appListArray)
                        {				
                            Bundle inner = apps as Bundle;
                            string packageName = inner.GetString("PACKAGE_NAME");
                            IList activities = inner.GetParcelableArrayList("ACTIVITY_LIST");				
                            foreach (var a in activities)
                            {			
                            }		
                        }
                    }


                    IList pluginConfigArray = profileConfigBundle.GetParcelableArrayList("PLUGIN_CONFIG");
                    if (pluginConfigArray != null)
                    {					
                        // Each entry is cast to Bundle, so a non-Bundle entry throws
                        // InvalidCastException.
                        foreach (Bundle plugin in pluginConfigArray)
                        {
                            string PLUGIN_NAME = plugin.GetString("PLUGIN_NAME");
                            if (PLUGIN_NAME != null)
                            {
                                // ToUpper makes the plugin name match regardless of case.
                                if (PLUGIN_NAME.ToUpper() == "ADF")
                                {
                                    string adfEnabled = plugin.GetString("adf_enabled");
                                    var paramsListFound = plugin.ContainsKey("PARAM_LIST");
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
