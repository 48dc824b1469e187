/*
 * Shows a modal, non-cancelable progress dialog while locking the activity's screen orientation;
 * Cancel closes that dialog and releases the lock, so Show must be called first.
 */
using Android.App;
using Android.Content.PM;

namespace net.syronix.globalboard
{
    public class StrictProgressIndicator
    {
        readonly Activity act;
        ProgressDialog pd;

        public StrictProgressIndicator(Activity activity)
        {
            this.act = activity;
        }

        public void Show(string message)
        {
            SeldeMex.Global.LockScreenOrientation(act);
            pd = ProgressDialog.Show(act, string.Empty, message, true, false);
        }

        public void Cancel()
        {
            pd.Cancel();
            pd.Dispose();
            SeldeMex.Global.ReleaseScreenOrientationLock(act);
        }
    }
}
