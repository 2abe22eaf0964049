/*
 * Android side of the app's platform services, registered as a Xamarin.Forms dependency: it keeps
 * app settings as a fixed-order text file and the system configuration as an XML file in the
 * personal folder, reads a settings file left in the Downloads folder, checks and requests storage
 * permissions, and hides the soft keyboard. Downloaded documents are saved in chunks through one
 * open stream held in docFileStream and docFilePath, so callers open a document, write to it any
 * number of times, then close it, and opening another closes the previous one. Several calls go
 * through MainActivity.Instance, which must already be set.
 */
using System.IO;
using System.Threading.Tasks;

using ElteNex.Data;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;


[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.ElteNex_Droid))]
namespace ElteNex.Droid
{
    public class ElteNex_Droid : IElteNex
    {
        public float DisplayDpi
        {
            get
            {
                // Returns DisplayMetrics.Density of the current activity, the scale factor against
                // a 160 dpi baseline, so 2.0 means roughly 320 dpi.
                return Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.ApplicationContext.Resources.DisplayMetrics.Density;
            }
        }

        /// <summary>
        /// Set by OpenDocumentForBufferedSaving and read by the write and close methods.
        /// </summary>
        private Stream docFileStream = null;
        private string docFilePath;

        private string GetFullFileNameForSettings()
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "settings.txt");
        }

        private string GetFullFileNameForSystemConfig()
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "systemConfig.xml");
        }

        async Task GetReadWritePermissionsAsync()
        {
            string[] PermissionsLocationStorage =
            {
                Android.Manifest.Permission.WriteExternalStorage,
                Android.Manifest.Permission.ReadExternalStorage,
            };

            bool askWriteExternalStorage = true;
            bool askReadExternalStorage = true;

            // Permissions are checked only on API level 19 or later; earlier devices skip the
            // request.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
            {
                if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
                {
                    askWriteExternalStorage = false;
                }

                if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted)
                {
                    askReadExternalStorage = false;
                }

                // Both permissions are requested together, with request code 0, when either one is
                // missing; the outcome arrives later through the activity's permission result
                // callback.
                if (askWriteExternalStorage || askReadExternalStorage)
                {
                    Android.Support.V4.App.ActivityCompat.RequestPermissions(MainActivity.Instance, PermissionsLocationStorage, 0);
                }
            }
        }


        public async Task DebugMsg(string msg)
        {
            // Shows the dialog and returns at once; the OK button only closes it.
            new AlertDialog.Builder(MainActivity.Instance)
                   .SetMessage(msg)
                   .SetTitle("Debug Msg")
                   .SetPositiveButton("OK", (sender, args) =>
                   {
                   })
                   .Show();
        }

        public async Task<bool> SaveAppSettings(AppSettings s)
        {
            await Task.Run(() =>
            {
                // Line order defines the format LoadAppSettings reads back: 0 address, 1 port, 2
                // project, 3 https, 4 debug, 5 device id, 6 description, 7 self-signed
                // certificates, 8 RFID, 9 RFID device index, 10 HID scanner, with flags stored as
                // Y or N.
                string[] lines =
                {
                    s.ServerIPAddress, s.ServerPortNumber, s.ProjectName,
                    s.UseHttps ? "Y" : "N", s.DebugPHP ? "Y" : "N",
                    s.DeviceId ?? "",
                    s.Description ?? "",
                    s.AllowSelfSignedCertificates ? "Y" : "N",
                    s.RFIDEnabled ? "Y" : "N",
                    s.RFIDDeviceIdx.ToString(),
                    s.HIDBarcodeScannerEnabled ? "Y" : "N",
                };

                // Overwrites settings.txt whole on each save.
                File.WriteAllLines(GetFullFileNameForSettings(), lines);
            });

            return true;
        }

        public async Task<int> LoadAppSettings(AppSettings s)
        {
            string fileName = GetFullFileNameForSettings();

            if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
            {
                string[] PermissionsLocationStorage =
                {
                    Android.Manifest.Permission.WriteExternalStorage,
                };

                // On API 19 or later, returns 2 without reading when write permission is missing,
                // after asking for it with request code 1001; otherwise 1 means no settings file
                // and 0 means the file was read.
                if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    Android.Support.V4.App.ActivityCompat.RequestPermissions(MainActivity.Instance, PermissionsLocationStorage, 1001);

                    return 2;
                }
            }

            if (!File.Exists(fileName))
            {
                return 1;
            }

            await Task.Run(() =>
            {
                string[] lines = File.ReadAllLines(fileName);
                // A file of fewer than three lines leaves s untouched yet still returns 0.
                if (lines != null && lines.Length > 2)
                {
                    s.ServerIPAddress = lines[0];
                    s.ServerPortNumber = lines[1];
                    s.ProjectName = lines[2];

                    // Later lines are optional so shorter files still load: a five-line file fills
                    // fields 0 to 4, sets DeviceId and Description to empty, the remaining flags
                    // to false and RFIDDeviceIdx to -1.
                    s.UseHttps = lines.Length > 3 && lines[3] == "Y";
                    s.DebugPHP = lines.Length > 4 && lines[4] == "Y";
                    s.DeviceId = lines.Length > 5 ? lines[5] : "";
                    s.Description = lines.Length > 6 ? lines[6] : "";
                    s.AllowSelfSignedCertificates = lines.Length > 7 && lines[7] == "Y";
                    s.RFIDEnabled = lines.Length > 8 && lines[8] == "Y";

                    // A missing or non-numeric index line leaves RFIDDeviceIdx at -1.
                    string dx = lines.Length > 9 ? lines[9] : "-1";
                    s.RFIDDeviceIdx = -1;
                    {
                        if (int.TryParse(dx, out int i))
                        {
                            s.RFIDDeviceIdx = i;
                        }
                    }

                    s.HIDBarcodeScannerEnabled = lines.Length > 10 && lines[10] == "Y";
                }
            });

            return 0;
        }

        public int LookForInitialSettingsFile()
        {
            // Returns 0 when eltenexsettings.xml is not in Downloads, 2 when it exists and write
            // storage permission is granted, and 1 when it exists but the permission is missing or
            // the API level is below 19.
            int result = 0;
            string theFile = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDownloads, "eltenexsettings.xml");

            if (File.Exists(theFile))
            {
                result = 1;

                if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
                {
                    string[] PermissionsLocationStorage =
                    {
                        Android.Manifest.Permission.WriteExternalStorage,
                    };

                    if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
                    {
                        result = 2;
                    }
                }
            }

            return result;
        }

        public string ReadInitialSettingsFile()
        {
            string theFile = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDownloads, "eltenexsettings.xml");

            string result = null;
            if (File.Exists(theFile))
            {
                // Returns the whole file text, or null when the file is absent.
                result = File.ReadAllText(theFile);
            }

            return result;
        }

        public async Task<bool> SaveSystemConfig(string systemConfigXml)
        {
            await Task.Run(() =>
            {
                File.WriteAllText(GetFullFileNameForSystemConfig(), systemConfigXml);
            });

            return true;
        }

        public async Task<string> LoadSystemConfig()
        {
            string fileName = GetFullFileNameForSystemConfig();
            // Null signals that no configuration has been saved yet.
            if (!File.Exists(fileName))
            {
                return null;
            }

            string theContent = null;
            await Task.Run(() =>
            {
                theContent = File.ReadAllText(fileName);
            });

            return theContent;
        }

        public async Task<int> CleanupTemporaryFiles()
        {
            return 0;
        }



        public void HideKeyboard()
        {
            var act = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            InputMethodManager inputMethodManager = (InputMethodManager)act.GetSystemService(Android.App.Application.InputMethodService);
            Android.Views.View view = act.CurrentFocus;
            // With nothing focused, a new view is used so HideSoftInputFromWindow still has a view
            // to take a window token from.
            if (view == null)
            {
                view = new Android.Views.View(act);
            }
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
        }


        public bool OpenDocumentForBufferedSaving(string docPathSuffix)
        {
            // The suffix must split on a forward or back slash into exactly two parts, e.g.
            // 123/report.pdf is saved as DownloadedDocs/123/report.pdf, while a/b/c or report.pdf
            // throws.
            string[] parts = docPathSuffix.Split(new char[] { '/', '\\' });
            if (parts == null || parts.Length != 2)
                throw new System.Exception("OpenDocumentForBufferedSaving was expecting a 2 part path suffix, sent " + docPathSuffix + " instead");

            string docDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "DownloadedDocs");
            string fileName = "";
            string idSubDir = Path.Combine(docDir, parts[0]);
            fileName = Path.Combine(idSubDir, parts[1]);
            // Both levels are resolved to absolute paths before any folder is made, so a part such
            // as .. that lands outside DownloadedDocs or outside the id folder throws.
            if (!IsInsideFolder(docDir, idSubDir) || !IsInsideFolder(idSubDir, fileName))
                throw new System.Exception("OpenDocumentForBufferedSaving was sent a path suffix outside the documents folder: " + docPathSuffix);
            if (!Directory.Exists(docDir))
            {
                Directory.CreateDirectory(docDir);
            }
            if (!Directory.Exists(idSubDir))
            {
                Directory.CreateDirectory(idSubDir);
            }
            // Closes any stream left open by an earlier call before File.Create, which replaces an
            // existing file of the same name with an empty one.
            docFileStream?.Close();
            docFileStream = System.IO.File.Create(fileName);
            docFilePath = fileName;
            return true;
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            string full = Path.GetFullPath(path);
            return full == root || full.StartsWith(root + Path.DirectorySeparatorChar, System.StringComparison.Ordinal);
        }

        public bool WriteToDocumentOpenedForBufferedSaving(byte[] bytes, int bytesToWrite)
        {
            // Returns false when no document has been opened; otherwise writes the first
            // bytesToWrite bytes of the buffer.
            if (docFileStream == null)
                return false;

            docFileStream.Write(bytes, 0, bytesToWrite);
            return true;
        }

        public string CloseDocumentOpenedForBufferedSaving()
        {
            // Returns the saved file's path after flushing and closing, or null if no document was
            // ever opened.
            if (docFileStream == null)
                return null;

            docFileStream.Flush();
            docFileStream.Close();

            return docFilePath;
        }

        public bool DeleteDownloadedDocFiles()
        {
            // Removes the whole DownloadedDocs tree; any failure is swallowed and true is returned
            // regardless.
            try
            {
                string docDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "DownloadedDocs");
                if (Directory.Exists(docDir))
                {
                    Directory.Delete(docDir, true);
                }
            }
            catch (System.Exception)
            {
            }

            return true;
        }


        public void TurnOnKeyboardScreenShrinking()
        {
            MainActivity.Instance.TurnOnKeyboardScreenShrinking();
        }

        public void TurnOffKeyboardScreenShrinking()
        {
            MainActivity.Instance.TurnOffKeyboardScreenShrinking();
        }

        public string GetAppVersion()
        {
            return null;
        }
    }
}
