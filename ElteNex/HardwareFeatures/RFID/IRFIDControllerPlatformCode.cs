/*
 * The contract between the shared RFID controller and the platform's RFID code. RFIDController
 * fetches an IRFIDControllerPlatformCode and calls Initialise, passing itself, only when
 * RFIDSupported is true. From then on the platform code calls back into the IRFIDController
 * members.
 */
using System;
using System.Collections.Generic;

namespace ElteNex.HardwareFeatures.RFID
{
    public interface IRFIDControllerPlatformCode
    {
        bool RFIDSupported { get; }
        void Initialise(IRFIDController parentController);
        /// <summary>
        /// Returns an enumerator, not a sequence, so callers step through it with MoveNext.
        /// </summary>
        IEnumerator<CBRFIDReader> GetAvailableReadersList();
        ConnectToDeviceResults ConnectToDeviceAsync(int idx);
        void DisconnectFromDeviceAsync(int idx);
        bool StartInventoryScan();
        bool StopInventoryScan();
        bool StartProximityScan(string tagPattern);
        bool StopProximityScan();
    }

    // What the platform code reports to the shared controller.
    public interface IRFIDController
    {
        /// <summary>
        /// The platform code can read and set this. RFIDController backs it with
        /// AppSettings.RFIDDeviceIdx.
        /// </summary>
        int LastConnectedReaderIndex { get; set; }
        void ConnectionStateChanged(CBRFIDReader reader);
        void ErrorOccurred(string message, Exception e);
        void ReaderAppeared(int idx, CBRFIDReader reader);
        void ReaderDisappeared(int idx, CBRFIDReader reader);
        void TagRead(List<CBRFIDTagData> tags);
        void TriggerPressed();
        void TriggerReleased();
    }
}
