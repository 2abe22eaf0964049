using Android.App;
using Android.Content.PM;
using Android.Util;
using Android.OS;
using Java.Lang;

namespace ElteNex.Droid
{
    public class GlobalExceptionHandlerHelper_Droid
    {
        /// <summary>
        /// Replaces the single listener on the shared handler, so the last caller wins.
        /// </summary>
        public void SetGlobalExceptionHandlerListener(IGlobalExceptionHandlerListener listener)
        {
            GlobalExceptionHandler_Droid.Instance.Listener = listener;
        }
    }
}
