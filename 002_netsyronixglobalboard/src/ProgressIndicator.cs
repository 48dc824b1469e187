/*
 * Shows a progress dialog tied to one web request. While the dialog is up, the screen orientation
 * is locked. If EnableDimScreenWakeLock is set before Show, a dim-screen wake lock is also held.
 * Every way of closing the dialog goes through its DismissEvent handler, which releases both locks
 * and aborts the request held in WebReq. Cancel releases the wake lock itself and then cancels the
 * dialog, which runs that same handler and so also aborts the request.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using SeldeMex;

namespace net.syronix.globalboard
{
    public class ProgressIndicator
    {
        readonly Activity act;
        ProgressDialog pd;

        /// <summary>
        /// Only the request stored in WebReq.WebReq is aborted on dismissal, so a call must be made
        /// through this object for the dialog to stop it.
        /// </summary>
        public SeldeMex.ControlledWebRequest WebReq;
        public string TimeStamp = null;
        private bool _enableDimScreenWakeLock = false;
        private bool _isCancelable = false;
        private Android.OS.PowerManager.WakeLock dimScreenWakeLock = null;

        public bool EnableDimScreenWakeLock
        {
            get
            {
                return _enableDimScreenWakeLock;
            }

            set
            {
                _enableDimScreenWakeLock = value;
            }
        }

        public bool IsCancelable
        {
            get
            {
                return _isCancelable;
            }

            set
            {
                _isCancelable = value;
            }
        }

        public ProgressIndicator(Activity activity)
        {
            this.act = activity;
            EnableDimScreenWakeLock = false;
            // By default Back can close the dialog. Setting IsCancelable to false before Show
            // blocks that.
            IsCancelable = true;

            this.WebReq = new SeldeMex.ControlledWebRequest();
        }

        public void Show(string message)
        {
            // Orientation stays locked until the dialog is dismissed, so a rotation cannot recreate
            // the activity while the request runs.
            SeldeMex.Global.LockScreenOrientation(act);
            if (EnableDimScreenWakeLock)
            {
                using (Android.OS.PowerManager powerManager = Android.OS.PowerManager.FromContext(act.Application.ApplicationContext))
                {
                    // The wake lock is acquired with no timeout, so it stays held until the dialog
                    // is dismissed or Cancel runs.
                    dimScreenWakeLock = powerManager.NewWakeLock(Android.OS.WakeLockFlags.ScreenDim, "impop");

                    if (dimScreenWakeLock != null)
                        dimScreenWakeLock.Acquire();
                }
            }

            pd = ProgressDialog.Show(act, string.Empty, message, true, true);
            // Touches outside the dialog do not close it.
            pd.SetCanceledOnTouchOutside(false);
            if (!IsCancelable)
                pd.SetCancelable(false);

            // Dismissing the dialog by Back, by Cancel or any other way releases the orientation
            // lock and the wake lock and aborts the pending web request.
            pd.DismissEvent += new EventHandler(delegate (object b, EventArgs c) {
                try
                {
                    SeldeMex.Global.ReleaseScreenOrientationLock(act);
                    if (dimScreenWakeLock != null)
                    {
                        dimScreenWakeLock.Release();
                        dimScreenWakeLock.Dispose();
                        dimScreenWakeLock = null;
                    }

                    if (WebReq.WebReq != null)
                        WebReq.WebReq.Abort();
                }
                catch(Exception)
                {
                }
            });

        }

        public void SetMessage(string message)
        {
            if (pd != null)
                pd.SetMessage(message);
        }

        public void Cancel()
        {
            // The lock is nulled here so that the dismiss handler, fired by pd.Cancel below, does
            // not release it a second time. Cancel requires a prior Show, since pd is used
            // directly.
            if (dimScreenWakeLock != null)
            {
                dimScreenWakeLock.Release();
                dimScreenWakeLock.Dispose();
                dimScreenWakeLock = null;
            }

            SeldeMex.Global.ReleaseScreenOrientationLock(act);
            pd.Cancel();
            pd.Dispose();
        }
    }
}
