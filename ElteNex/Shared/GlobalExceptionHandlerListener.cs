/*
 * Crash reporting: the platform helper is handed a listener, and GlobalExceptionHandlerListener
 * writes each message and exception text it receives to exceptions.log.
 */
using System;
using System.IO;

namespace ElteNex
{
    public interface IGlobalExceptionHandlerListener
    {
        void AnExceptionOccurred(string message, string exception);
    }

    public interface IGlobalExceptionHandlerHelper
    {
        void SetGlobalExceptionHandlerListener(IGlobalExceptionHandlerListener listener);
    }
}

namespace ElteNex.Shared
{
    /// <summary>Appends each report to a log file in the Personal folder, so it outlives the crash.</summary>
    public class GlobalExceptionHandlerListener : IGlobalExceptionHandlerListener
    {
        /// <summary>
        /// The path is recomputed on every access from the Personal special folder.
        /// </summary>
        private static string LogFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "exceptions.log");

        public void AnExceptionOccurred(string message, string exception)
        {
            // Locking on this instance makes reports from several threads append whole entries one
            // after another.
            lock (this)
            {
                // Each entry is a === line with the local time in round-trip ("o") format, then
                // the message, then the exception text.
                File.AppendAllText(LogFilePath, "=== " + DateTime.Now.ToString("o") + Environment.NewLine + message + Environment.NewLine + exception + Environment.NewLine);
            }
        }
    }
}
