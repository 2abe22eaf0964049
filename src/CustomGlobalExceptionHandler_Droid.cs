/*
 * Java-level uncaught exception handler. It logs the crash under the "CRASH" tag and reports
 * message and stack trace to GlobalExceptionHandler_Droid.Instance. It then passes the exception
 * to whichever default handler was installed when it was constructed, so that earlier handler
 * still runs.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Util;
using Android.OS;
using Java.Lang;
using System.Diagnostics;

namespace ElteNex.Droid
{
    public class CustomGlobalExceptionHandler_Droid : Java.Lang.Object, Thread.IUncaughtExceptionHandler
    {
        Thread.IUncaughtExceptionHandler defaultHandler;
        Activity activity;

        public CustomGlobalExceptionHandler_Droid(Activity activity)
        {
            this.defaultHandler = Thread.DefaultUncaughtExceptionHandler;
            this.activity = activity;
        }

        public void UncaughtException(Thread t, Throwable e)
        {
            Log.Error("CRASH", e.StackTrace.ToString());
            Log.Error("CRASH", e.ToString());
            GlobalExceptionHandler_Droid.Instance.AnExceptionOccurred(e.ToString(), e.StackTrace.ToString());
            if (defaultHandler != null)
            {
                defaultHandler.UncaughtException(t, e);
            }
        }
    }
}
