using Android.App;
using Android.Content;
using Android.Net;
using System;
using System.Runtime.CompilerServices;

namespace SeldeMex
{
    /// <summary>
    /// Disabled in the manifest, so it receives nothing until code enables it; it then disables
    /// itself once a connection returns.
    /// </summary>
    [BroadcastReceiver(Enabled = false)]
    [IntentFilter(new[] { ConnectivityManager.ConnectivityAction }, Priority = (int)IntentFilterPriority.LowPriority)]
    public class InternetChangeBCReceiver : BroadcastReceiver
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                // Acts only when some connection exists; a None result leaves the receiver enabled
                // to wait for the next change.
                if (Global.GetInternetConnectionType() != eInternetConnectionType.None)
                {
                    MainApplication app = context.ApplicationContext as MainApplication;
                    Intent serviceIntent = new Intent(context, app.CoreINST.TypeSyncService);
                    serviceIntent.PutExtra(Constants.Userkey, app.CoreINST.LoggedInUserId);
                    serviceIntent.PutExtra("MigrateLiveToMobile", Constants.True);
                    // Any failure, including a missing CoreINST, is swallowed before the receiver
                    // is disabled, so the next connectivity change tries again.
                    context.StartService(serviceIntent);

                    // Disabled once the service is started, so that further connectivity
                    // broadcasts do not start it again.
                    var receiver = new ComponentName(context, Java.Lang.Class.FromType(typeof(InternetChangeBCReceiver)));
                    context.PackageManager.SetComponentEnabledSetting(
                        receiver,
                        Android.Content.PM.ComponentEnabledState.Disabled,
                        Android.Content.PM.ComponentEnableOption.DontKillApp);
                }
            }
            catch (Exception) { }
        }
    }
}
