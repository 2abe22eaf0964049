/*
 * Android RFID reader that holds the RFID API's ReaderDevice and RFIDReader objects on top of the
 * CBRFIDReader base. Each setter stores a new value only when it is a different reference, and
 * nothing else is done with them here.
 */
using ElteNex.Data;
using ElteNex.HardwareFeatures.RFID;
using ElteNex.TransactionControls;
using Com.Zebra.Rfid.Api3;
using Xamarin.Forms;

namespace ElteNex.Droid
{
    public class CBRFIDReader_Droid : CBRFIDReader
    {
        private ReaderDevice zebraReaderDevice;
        public ReaderDevice ZebraReaderDevice
        {
            get { return zebraReaderDevice; }
            set
            {
                if (value != zebraReaderDevice)
                {
                    zebraReaderDevice = value;
                }
            }
        }
        private RFIDReader zebraRfidReader;
        public RFIDReader ZebraRfidReader
        {
            get { return zebraRfidReader; }
            set
            { 
                if (value != zebraRfidReader)
                {
                    zebraRfidReader = value;
                }
            }
        }
    }
}
