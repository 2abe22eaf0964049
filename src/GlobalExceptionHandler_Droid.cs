/*
 * Keeps one shared instance that passes reported exception messages on to whatever listener is
 * currently assigned, so reports made before a listener is set are lost.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ElteNex.Shared;

namespace ElteNex.Droid
{
    public class GlobalExceptionHandler_Droid
    {
        private static GlobalExceptionHandler_Droid instance; //singleton

        public static GlobalExceptionHandler_Droid Instance
        {
            get
            {
                // Built on first access, and every later read returns that same object.
                if (instance == null)
                {
                    instance = new GlobalExceptionHandler_Droid();
                }
                return instance;
            }
        }

        public IGlobalExceptionHandlerListener Listener { get; set; }

        public void AnExceptionOccurred(string message, string exception)
        {
            // If no listener is assigned, the report is dropped without any error.
            if (Listener != null)
            {
                Listener.AnExceptionOccurred(message, exception);
            }
        }
    }
}
