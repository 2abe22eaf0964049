/*
 * Single Android activity hosting the Xamarin.Forms app. OnCreate wires global exception
 * reporting, the platform helpers and the startup action before loading App. Between OnResume and
 * OnPause it keeps a broadcast receiver registered for DataWedge results, notifications and the
 * app's own scan action, and passes scan text to IntentBasedScannerController. It also routes
 * permission and activity results.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Java.IO;
using System.Threading.Tasks;
using Java.Lang;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Java.Util;
using Stream = System.IO.Stream;
using Exception = System.Exception;
using ElteNex.Data;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using System.Runtime;
using ElteNex.HardwareFeatures.IntentBasedScanning;
using Android.Support.V4.Content;


namespace ElteNex.Droid
{
    [Activity(Label = "CB Apps Client", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Custom broadcast action added to the receiver filter in OnResume, alongside the
        /// DataWedge actions.
        /// </summary>
        public const string JalvaTorScanIntentActionName = "com.garvavan.cbappsscan";
        /// <summary>
        /// Equals the request code that GetReadWritePermissionsAsync uses, so the user's answer to
        /// that request triggers ReadInitialSettingsFile in OnRequestPermissionsResult.
        /// </summary>
        public const int WriteDownloadsDirPermissionRequestId = 1001;
        public const int PickVideoRequestId = 1002;


        /// <summary>
        /// Set at the start of OnCreate; CBTransactionPlatformCode_Droid reads DataWedgeVersion
        /// through it.
        /// </summary>
        internal static MainActivity Instance { get; private set; }



        /// <summary>
        /// Stays 0 until something assigns it; the request for the version is sent from OnResume.
        /// </summary>
        public long DataWedgeVersion { get; set; }

        public bool DataWedgeScannerIsOkToSuspend { get; set; }

        public IIntentBasedScannerController IntentBasedScannerController { get; set; }

        /// <summary>
        /// Must be set before a pick with PickVideoRequestId starts, because OnActivityResult
        /// completes it without a null check. Its result is the picked Uri text, or null.
        /// </summary>
        public TaskCompletionSource<string> PickVideoTaskCompletionSource { get; set; }


        private CBBroadcastReceiver cbBroadcastReceiver;

        /// <summary>
        /// Makes sure the version request broadcast is sent only on the first resume of this
        /// activity instance.
        /// </summary>
        private bool gotDatawedgeVersion = false;

        protected override void OnCreate(Bundle bundle)
        {

            MainActivity.Instance = this;

            // CBTransactionPlatformCode_Droid keeps this activity as its static context, so a
            // recreated activity replaces the old one.
            CBTransactionPlatformCode_Droid.Init(this);

            cbBroadcastReceiver = new CBBroadcastReceiver();
            cbBroadcastReceiver.OnScanReceived += CbBroadcastReceiver_OnScanReceived;


            CrossCurrentActivity.Current.Activity = this;
            // Xamarin.Forms needs the tab and toolbar layouts set before base.OnCreate.
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);
            // Installed only once, because a second instance would capture the first as its
            // default handler and report every crash twice.
            if (!(Thread.DefaultUncaughtExceptionHandler is CustomGlobalExceptionHandler_Droid))
            {
                Thread.DefaultUncaughtExceptionHandler = new CustomGlobalExceptionHandler_Droid(this);
            };

            // Unhooked first, so a recreated activity does not report each exception again.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            Xamarin.Essentials.Platform.Init(this, bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            // startupAction is "P[" plus the changeSettings extra, or, when that is empty, "T["
            // plus the sessionSettings extra. For example, changeSettings "a.xml" gives "P[a.xml".
            // Without either extra it stays null.
            string startupAction = null;
            Bundle extras = Intent.Extras;
            if (extras != null)
            {
                var changeSettingsFileName = extras.GetString("changeSettings");
                var tabletSessionSettingsFileName = extras.GetString("sessionSettings");

                if (!string.IsNullOrEmpty(changeSettingsFileName))
                {
                    startupAction = "P[" + changeSettingsFileName;
                }
                else if (!string.IsNullOrEmpty(tabletSessionSettingsFileName))
                {
                    startupAction = "T[" + tabletSessionSettingsFileName;
                }
            }
            var app = new ElteNex.App(startupAction);
            LoadApplication(app);
        }

        private void CbBroadcastReceiver_OnScanReceived(string value)
        {
            if (this.IntentBasedScannerController != null)
            {
                this.IntentBasedScannerController.ScanDataReceived(value);
            }
        }

        /// <summary>
        /// Registers the receiver on every resume, and OnPause unregisters it, so broadcasts reach
        /// it only while the activity is in the foreground.
        /// </summary>
        protected override void OnResume()
        {
            IntentFilter bcFilter = new IntentFilter();
            bcFilter.AddAction("com.symbol.datawedge.api.RESULT_ACTION");
            bcFilter.AddAction("com.symbol.datawedge.api.NOTIFICATION_ACTION");
            bcFilter.AddCategory(Intent.CategoryDefault);
            bcFilter.AddAction(JalvaTorScanIntentActionName);
            RegisterReceiver(cbBroadcastReceiver, bcFilter);

            if (!gotDatawedgeVersion)
            {
                gotDatawedgeVersion = true;
                Intent intent = new Intent();
                intent.SetAction("com.symbol.datawedge.api.ACTION");
                intent.PutExtra("com.symbol.datawedge.api.GET_VERSION_INFO", "");
                this.SendBroadcast(intent);
            }

            base.OnResume();
        }

        protected override void OnPause()
        {
            this.UnregisterReceiver(cbBroadcastReceiver);
            base.OnPause();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // The picked file's Uri, or null when the pick was cancelled.
            if (requestCode == PickVideoRequestId)
            {
                PickVideoTaskCompletionSource.SetResult(resultCode == Result.Ok ? data?.Data?.ToString() : null);
            }
        }

        /// <summary>
        /// Both static handlers pass an empty first argument and the full exception text as the
        /// second, unlike the Java handler, which splits message and stack trace.
        /// </summary>
        private static void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            GlobalExceptionHandler_Droid.Instance.AnExceptionOccurred("", e.Exception.ToString());
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            GlobalExceptionHandler_Droid.Instance.AnExceptionOccurred("", e.ExceptionObject.ToString());
        }

        /// <summary>
        /// Empty and without a base call, so the back button never closes or navigates away from
        /// the activity.
        /// </summary>
        public override void OnBackPressed()
        {
        }
        

        /// <summary>
        /// Xamarin.Essentials sees every result. Code 1001 from GetReadWritePermissionsAsync then
        /// rereads the initial settings file, and any other code goes to Plugin.Permissions.
        /// </summary>
        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == WriteDownloadsDirPermissionRequestId)
            {
                await ((App)Xamarin.Forms.Application.Current).ReadInitialSettingsFile();
            }
            else
            {
                //xamarin permissions පැතුම
                PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }





        /// <summary>
        /// Created by the first TurnOnKeyboardScreenShrinking and after that only toggled through
        /// IsActive, so turning it off before it was ever turned on does nothing.
        /// </summary>
        private AndroidBug5497WorkaroundForXamarinAndroid keyboardResizeHandler;

        public void TurnOnKeyboardScreenShrinking()
        {
            if (this.keyboardResizeHandler == null)
            {
                this.keyboardResizeHandler = new AndroidBug5497WorkaroundForXamarinAndroid(this);
            }
            this.keyboardResizeHandler.IsActive = true;
        }

        public void TurnOffKeyboardScreenShrinking()
        {
            if (this.keyboardResizeHandler != null)
            {
                this.keyboardResizeHandler.IsActive = false;
            }
        }
    }
}
