/*
 * Platform hooks for transactions: locking the screen orientation, and turning scanning off and
 * on.
 */
namespace ElteNex.TransactionControls
{
    public interface ICBTransactionPlatformCode
    {
        void LockOrientation(string orientation);
        string GetDefaultOrientation();
        void DisableScanning();
        void EnableScanning();
    }
}
