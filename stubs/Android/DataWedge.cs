// Stand-in for Zebra's DataWedge scanner service on the device: its broadcast API, scanner plugin and scans (not available here).
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android
{
    public static class DataWedge
    {
        internal const string ApiAction = "com.symbol.datawedge.api.ACTION";
        internal const string ScannerInputPluginAction = "com.symbol.datawedge.api.ACTION_SCANNERINPUTPLUGIN";
        const string Api = "com.symbol.datawedge.api.";

        public static string Version;
        public static bool ScannerEnabled;
        // Every intent DataWedge received, in order.
        public static List<Intent> Results { get; } = new List<Intent>();

        internal static void Reset()
        {
            Version = "6.3.41";
            ScannerEnabled = true;
            Results.Clear();
        }

        // The version as the API compares it: 6.3.41 → 6003041.
        static long Number
        {
            get
            {
                var p = (Version + ".0.0").Split('.');
                return long.Parse(p[0]) * 1000000 + long.Parse(p[1]) * 1000 + long.Parse(p[2]);
            }
        }

        // The pre-6.3 intent takes EXTRA_PARAMETER; 6.3 brought the ACTION intent (GET_VERSION_INFO,
        // SCANNER_INPUT_PLUGIN), and 6.9 the SEND_RESULT reply.
        internal static void Receive(Intent intent)
        {
            Results.Add(intent);
            if (intent.Action == ScannerInputPluginAction)
            {
                SetPlugin(intent.GetStringExtra(Api + "EXTRA_PARAMETER"));
                return;
            }
            if (Number < 6003000)
                return;
            if (intent.HasExtra(Api + "GET_VERSION_INFO"))
            {
                var info = new Bundle();
                info.PutString("DATAWEDGE", Version);
                StandInDevice.Broadcast(new Intent(Api + "RESULT_ACTION").PutExtra(Api + "RESULT_GET_VERSION_INFO", info));
            }
            var command = intent.GetStringExtra(Api + "SCANNER_INPUT_PLUGIN");
            if (command == null)
                return;
            var ok = SetPlugin(command);
            if (intent.GetStringExtra("SEND_RESULT") == "true" && Number >= 6009000)
                StandInDevice.Broadcast(new Intent(Api + "RESULT_ACTION")
                    .PutExtra("COMMAND_IDENTIFIER", intent.GetStringExtra("COMMAND_IDENTIFIER"))
                    .PutExtra("COMMAND", Api + "SCANNER_INPUT_PLUGIN")
                    .PutExtra("RESULT", ok ? "SUCCESS" : "FAILURE"));
        }

        static bool SetPlugin(string parameter)
        {
            if (parameter != "ENABLE_PLUGIN" && parameter != "DISABLE_PLUGIN")
                return false;
            ScannerEnabled = parameter == "ENABLE_PLUGIN";
            return true;
        }

        public static void NotifyStatus(string status)
        {
            var notification = new Bundle();
            notification.PutString("NOTIFICATION_TYPE", "SCANNER_STATUS");
            notification.PutString("STATUS", status);
            StandInDevice.Broadcast(new Intent(Api + "NOTIFICATION_ACTION").PutExtra(Api + "NOTIFICATION", notification));
        }

        // A scan goes out as the profile's intent output, only while the scanner plugin is enabled.
        public static void Scan(string data, string labelType = "LABEL-TYPE-CODE128")
        {
            if (!ScannerEnabled)
                return;
            StandInDevice.Broadcast(new Intent("com.garvavan.cbappsscan").AddCategory(Intent.CategoryDefault)
                .PutExtra("com.symbol.datawedge.source", "scanner")
                .PutExtra("com.symbol.datawedge.label_type", labelType)
                .PutExtra("com.symbol.datawedge.data_string", data));
        }
    }
}
