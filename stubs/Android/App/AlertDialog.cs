// Stand-in for Android's android.app.AlertDialog (Android platform, not available here).
using System;
using Android.Content;

namespace Android.App
{
    public class AlertDialog : Java.Lang.Object
    {
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string PositiveButtonText { get; private set; }

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context) { }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }

            public Builder SetMessage(string message) { dialog.Message = message; return this; }

            /// <summary>
            /// The handler is ignored here, whereas Android calls it when the button is tapped.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.PositiveButtonText = text;
                return this;
            }

            public AlertDialog Show()
            {
                StandInDevice.LastDialog = dialog;
                return dialog;
            }
        }
    }
}
