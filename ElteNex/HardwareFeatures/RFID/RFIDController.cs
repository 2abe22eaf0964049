/*
 * App builds this controller only when RFIDEnabled is set. Initialise must be called before
 * PlatformCode is used, because PlatformCode is null until then. Each callback from the platform
 * code raises the matching public event directly, on the caller's thread.
 */
using System;
using System.Collections.Generic;
using ElteNex.Data;
using Xamarin.Forms;

namespace ElteNex.HardwareFeatures.RFID
{
    // Passes what the platform's RFID code reports on to the app as events, and keeps the last reader's index in the settings.
    public class RFIDController : IRFIDController
    {
        /// <summary>
        /// This is the same AppSettings instance that App holds, so an index stored here is the one
        /// App's settings carry.
        /// </summary>
        readonly AppSettings settings;

        public RFIDController(AppSettings settings)
        {
            this.settings = settings;
        }

        public IRFIDControllerPlatformCode PlatformCode { get; private set; }

        public event Action<CBRFIDReader> ConnectionStateChanged;
        public event Action<string, Exception> ErrorOccurred;
        public event Action<int, CBRFIDReader> ReaderAppeared;
        public event Action<int, CBRFIDReader> ReaderDisappeared;
        public event Action<List<CBRFIDTagData>> TagRead;
        public event Action TriggerPressed;
        public event Action TriggerReleased;

        // Each controller gets its own platform code, which keeps the readers it found for this controller.
        public void Initialise()
        {
            PlatformCode = DependencyService.Get<IRFIDControllerPlatformCode>(DependencyFetchTarget.NewInstance);
            // On an unsupported device the platform code is still kept, but it is never
            // initialised, so it never receives this controller to call back.
            if (PlatformCode.RFIDSupported)
                PlatformCode.Initialise(this);
        }

        public int LastConnectedReaderIndex
        {
            get => settings.RFIDDeviceIdx;
            set
            {
                // Setting the current index again returns early, which avoids rewriting the
                // settings file when nothing changed.
                if (value == settings.RFIDDeviceIdx)
                    return;
                settings.RFIDDeviceIdx = value;
                // Saves the whole AppSettings and blocks the setter's caller until the save task
                // finishes.
                DependencyService.Get<IElteNex>().SaveAppSettings(settings).Wait();
            }
        }

        /// <summary>
        /// Explicit implementations keep these callbacks apart from the public events of the same
        /// names. The ?. operator skips the invoke when no handler is attached.
        /// </summary>
        void IRFIDController.ConnectionStateChanged(CBRFIDReader reader) => ConnectionStateChanged?.Invoke(reader);
        void IRFIDController.ErrorOccurred(string message, Exception e) => ErrorOccurred?.Invoke(message, e);
        void IRFIDController.ReaderAppeared(int idx, CBRFIDReader reader) => ReaderAppeared?.Invoke(idx, reader);
        void IRFIDController.ReaderDisappeared(int idx, CBRFIDReader reader) => ReaderDisappeared?.Invoke(idx, reader);
        void IRFIDController.TagRead(List<CBRFIDTagData> tags) => TagRead?.Invoke(tags);
        void IRFIDController.TriggerPressed() => TriggerPressed?.Invoke();
        void IRFIDController.TriggerReleased() => TriggerReleased?.Invoke();
    }
}
