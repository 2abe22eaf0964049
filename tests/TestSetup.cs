using System;
using System.IO;
using Android;
using Xunit;

// The device, the started activity and Forms' Application.Current are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Where the app keeps its files: the Personal folder (from HOME), and the initial settings file on external storage.
static class AppFiles
{
    internal static readonly string Personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    internal static readonly string Settings = Path.Combine(Personal, "settings.txt");
    internal static readonly string SystemConfig = Path.Combine(Personal, "systemConfig.xml");
    internal static string InitialFile => Path.Combine(StandInDevice.ExternalStorageDirectory, "Download", "eltenexsettings.xml");
}
