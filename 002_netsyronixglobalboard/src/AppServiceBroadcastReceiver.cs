using System.Threading;
using Android.App;
using Android.Content;
using Android.Support.V4.Content;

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

        /// <summary>
        /// Listens for the activity to AppService's results and to the other actions given.
        /// </summary>
        public static AppServiceBroadcastReceiver Register(Activity act, ApiCallback cb, params string[] actions)
        {
            AppServiceBroadcastReceiver receiver = new AppServiceBroadcastReceiver(cb, act);
            IntentFilter filter = new IntentFilter("Global");
            Global.InitAppIntentFilter(filter);
            foreach (string action in actions)
                filter.AddAction(action);
            LocalBroadcastManager.GetInstance(act).RegisterReceiver(receiver, filter);
            return receiver;
        }

        public void Unregister()
        {
            LocalBroadcastManager.GetInstance(activity).UnregisterReceiver(this);
            Dispose();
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
