/*
 * Android implementation of ICBTransactionPlatformCode. It locks or reports screen orientation on
 * the MainActivity stored by Init, and turns barcode scanning on or off by broadcasting DataWedge
 * intents. Init must run before any other member; MainActivity.OnCreate calls it before
 * base.OnCreate. The scanner broadcasts choose their format from
 * MainActivity.Instance.DataWedgeVersion.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ElteNex.TransactionControls;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.CBTransactionPlatformCode_Droid))]
namespace ElteNex.Droid
{
    internal class CBTransactionPlatformCode_Droid : ICBTransactionPlatformCode
    {

        /// <summary>
        /// The field is static, so the one context set by Init is shared by every instance the
        /// dependency service creates.
        /// </summary>
        private static Context context;

        public static void Init(Context c)
        {
            context = c;
        }

        /// <summary>
        /// "Portrait" and "Landscape" lock that orientation, and any other string, null included,
        /// sets Unspecified, which releases the lock. Nothing happens when the stored context is
        /// not a MainActivity.
        /// </summary>
        public void LockOrientation(string orientation)
        {
            MainActivity activity = context as MainActivity;
            if (activity != null)
            {
                if (orientation == "Portrait")
                {
                    activity.RequestedOrientation = ScreenOrientation.Portrait;
                }
                else if (orientation == "Landscape")
                {
                    activity.RequestedOrientation = ScreenOrientation.Landscape;
                }
                else
                {
                    activity.RequestedOrientation = ScreenOrientation.Unspecified;
                } 
            }
        }
        
        /// <summary>
        /// Returns "Landscape" or "Portrait" from the activity's current configuration, so it
        /// reports the orientation at the moment of the call, and it returns null if no window
        /// service is found.
        /// </summary>
        public string GetDefaultOrientation()
        {
            MainActivity activity = context as MainActivity;
            var service = activity.GetSystemService("window").JavaCast<IWindowManager>();
            if (service != null && service is IWindowManager)
            {
                var wm = (IWindowManager)service;

                if (activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
                {
                    return "Landscape";
                }
                else
                {
                    return "Portrait";
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Three message formats are chosen by DataWedgeVersion. Below 6003000 it uses the older
        /// ACTION_SCANNERINPUTPLUGIN action, below 6009000 the single ACTION intent, and from
        /// 6009000 on the same intent plus SEND_RESULT and a COMMAND_IDENTIFIER, so the result
        /// broadcast carries that identifier. While the version has not been assigned it is 0,
        /// which selects the oldest format.
        /// </summary>
        public void DisableScanning()
        {
            long dwv = MainActivity.Instance.DataWedgeVersion;            
            if (dwv < 6003000L)
            {
                Intent intent = new Intent();
                intent.SetAction("com.symbol.datawedge.api.ACTION_SCANNERINPUTPLUGIN");
                intent.PutExtra("com.symbol.datawedge.api.EXTRA_PARAMETER", "DISABLE_PLUGIN");
                context.SendBroadcast(intent);
            }
            else if (dwv < 6009000L)
            {
                Intent intent = new Intent();
                intent.SetAction("com.symbol.datawedge.api.ACTION");
                intent.PutExtra("com.symbol.datawedge.api.SCANNER_INPUT_PLUGIN", "DISABLE_PLUGIN");
                context.SendBroadcast(intent);
            }
            else 
            {
                Intent intent = new Intent();
                intent.SetAction("com.symbol.datawedge.api.ACTION");
                intent.PutExtra("com.symbol.datawedge.api.SCANNER_INPUT_PLUGIN", "DISABLE_PLUGIN");
                intent.PutExtra("SEND_RESULT", "true");
                intent.PutExtra("COMMAND_IDENTIFIER", "com.garvavan.jalvator.suspendscanner");
                context.SendBroadcast(intent);
            }
        }

        /// <summary>
        /// Mirrors DisableScanning with ENABLE_PLUGIN and its own command identifier; the same
        /// version thresholds choose the format.
        /// </summary>
        public void EnableScanning()
        {
            long dwv = MainActivity.Instance.DataWedgeVersion;
            if (dwv < 6003000L)
            {
                Intent intent = new Intent();
                intent.SetAction("com.symbol.datawedge.api.ACTION_SCANNERINPUTPLUGIN");
                intent.PutExtra("com.symbol.datawedge.api.EXTRA_PARAMETER", "ENABLE_PLUGIN");
                context.SendBroadcast(intent);
            }
            else if (dwv < 6009000L)
            {
                Intent intent = new Intent();
                intent.SetAction("com.symbol.datawedge.api.ACTION");
                intent.PutExtra("com.symbol.datawedge.api.SCANNER_INPUT_PLUGIN", "ENABLE_PLUGIN");
                context.SendBroadcast(intent);
            }
            else 
            {
                Intent intent = new Intent();
                intent.SetAction("com.symbol.datawedge.api.ACTION");
                intent.PutExtra("com.symbol.datawedge.api.SCANNER_INPUT_PLUGIN", "ENABLE_PLUGIN");
                intent.PutExtra("SEND_RESULT", "true");
                intent.PutExtra("COMMAND_IDENTIFIER", "com.garvavan.jalvator.resumescanner");
                context.SendBroadcast(intent);
            }

        }
    }
}
