/*
 * The outcome of a device connection attempt: a success flag, an error kind and a message.
 */
namespace ElteNex
{
    public class ConnectToDeviceResults
    {
        public enum ERROR_CODE { None, IndexOutOfBounds }

        public bool Result { get; set; }
        public ERROR_CODE ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
