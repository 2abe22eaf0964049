/*
 * Platform services reached through DependencyService: settings and system config storage, the
 * initial settings file, buffered document saving and keyboard control.
 */
using System.Threading.Tasks;

namespace ElteNex.Data
{
    public interface IElteNex
    {
        float DisplayDpi { get; }
        Task DebugMsg(string msg);
        Task<bool> SaveAppSettings(AppSettings s);
        /// <summary>
        /// App takes a result of 1 to mean that no settings file has been saved yet.
        /// </summary>
        Task<int> LoadAppSettings(AppSettings s);
        /// <summary>
        /// App.ReadInitialSettingsFile goes on only when this returns 2.
        /// </summary>
        int LookForInitialSettingsFile();
        string ReadInitialSettingsFile();
        Task<bool> SaveSystemConfig(string systemConfigXml);
        Task<string> LoadSystemConfig();
        void HideKeyboard();
        bool OpenDocumentForBufferedSaving(string docPathSuffix);
        bool WriteToDocumentOpenedForBufferedSaving(byte[] bytes, int bytesToWrite);
        string CloseDocumentOpenedForBufferedSaving();
        bool DeleteDownloadedDocFiles();
        void TurnOnKeyboardScreenShrinking();
        void TurnOffKeyboardScreenShrinking();
    }
}
