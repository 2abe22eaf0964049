/*
 * Hands the given listener to the GlobalExceptionHandler_Droid singleton, the object that
 * CustomGlobalExceptionHandler_Droid and MainActivity report uncaught exceptions to.
 */
using Android.App;
using Android.Content.PM;
using Android.Util;
using Android.OS;
using Java.Lang;

[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.GlobalExceptionHandlerHelper_Droid))]
namespace ElteNex.Droid
{
    public class GlobalExceptionHandlerHelper_Droid : IGlobalExceptionHandlerHelper
    {
        public void SetGlobalExceptionHandlerListener(IGlobalExceptionHandlerListener listener)
        {
            GlobalExceptionHandler_Droid.Instance.Listener = listener;
        }
    }
}
