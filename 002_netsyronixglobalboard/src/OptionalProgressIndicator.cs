/*
 * Wraps a progress dialog that runs an optional callback when the user closes it rather than
 * Cancel, and then shows a toast saying the request continues in the background. Show opens the
 * dialog and may lock the screen orientation. Cancel marks the stop as deliberate, closes the
 * dialog and releases that lock.
 */
using System;
using Android.App;
using Android.Widget;
using SeldeMex;

namespace net.syronix.globalboard
{
    public class OptionalProgressIndicator
    {
        readonly Activity act;
        readonly OnProgressKilled opkCallback;

        ProgressDialog pd = null;
        bool isStopped = false;
        bool screenOrientationLock = false;

        public string TimeStamp = null;

        public OptionalProgressIndicator(Activity activity, OnProgressKilled opk = null)
        {
            this.act = activity;
            this.opkCallback = opk;
            // With this constructor the orientation is locked by default.
            screenOrientationLock = true;
        }

        public OptionalProgressIndicator(Activity activity, bool lockScreenOrientation, OnProgressKilled opk = null)
        {
            this.act = activity;
            this.opkCallback = opk;
            screenOrientationLock = lockScreenOrientation;
        }

        public void Show(string message)
        {
            if (screenOrientationLock)
                SeldeMex.Global.LockScreenOrientation(act);
            isStopped = false;
            pd = ProgressDialog.Show(act, string.Empty, message, true, true);
            pd.SetCanceledOnTouchOutside(false);
            pd.DismissEvent += new EventHandler(
                delegate (object b, EventArgs c) 
                {
                    if (!isStopped)
                    {
                        if (opkCallback != null)
                            opkCallback();
                        Toast.MakeText(act, "Request processing will continue in background.", ToastLength.Short).Show();
                    }
                }
            );
        }

        public void SetMessage(string msg)
        {
            if (pd != null)
                pd.SetMessage(msg);
        }

        public void Cancel()
        {
            // This is set before pd.Cancel because cancelling fires DismissEvent. Its handler must
            // see the stop as deliberate so it skips the callback and toast. A Cancel without a
            // prior Show is absorbed by the catch.
            isStopped = true;
            try
            {
                pd.Cancel();
                pd.Dispose();
                pd = null;
            }
            catch(Exception)
            {
            }

            if(screenOrientationLock)
                SeldeMex.Global.ReleaseScreenOrientationLock(act);
        }
    }
}
