using System.Threading;
using Android.App;
using Android.Content;

namespace net.syronix.globalboard
{
    /// <summary>
    /// Hands AppService's local result broadcasts to a screen's callback. A result the screen
    /// consumes (callback returns false) is marked so the service sends no app-wide copy of it.
    /// </summary>
    public class AppServiceBroadcastReceiver : BroadcastReceiver
    {
        readonly ApiCallback callback;
        readonly Activity activity;

        public AppServiceBroadcastReceiver(ApiCallback cb, Activity act)
        {
            callback = cb;
            activity = act;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            int code = intent.GetIntExtra(SeldeMex.Global.ExtraCode, -1);
            // The service waits for the answer, so the mark is set before it decides.
            using (var handled = new ManualResetEventSlim())
            {
                activity.RunOnUiThread(() =>
                {
                    if (!callback(intent.Action, code, intent))
                        intent.PutExtra(SeldeMex.Global.ExtraParam, SeldeMex.Global.ExtraParamSuppressRetry);
                    handled.Set();
                });
                handled.Wait();
            }
        }
    }
}
