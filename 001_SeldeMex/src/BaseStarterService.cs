using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace SeldeMex
{
    public class BaseStarterService : Service
    {
        public int LatestStartId;

        // WakeLock reference
        public PowerManager.WakeLock WakeLock;

        public System.Threading.Thread ServiceThread;

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public bool AcquireWakeLock()
        {
            try
            {
                PowerManager pm = PowerManager.FromContext(Application);
                WakeLock = pm.NewWakeLock(WakeLockFlags.Partial, "SeldeMex.IntentService.WakeLockTag");
                WakeLock.Acquire();
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public void ReleaseWakeLock()
        {
            if (WakeLock != null)
            {
                WakeLock.Release();
                WakeLock = null;
            }
        }

        /// <summary>
        /// Passing the most recent start id means StopSelf is ignored if a newer start request has
        /// arrived since then.
        /// </summary>
        public virtual void ExitService()
        {
            ServiceThread = null;
            ReleaseWakeLock();
            StopSelf(LatestStartId);
        }

        public void BroadcastCompletion(string action, int code)
        {
            try
            {
                Intent broadcast = new Intent (action);
                broadcast.PutExtra (Global.ExtraCode, code);
                // Every completion is sent as an app-wide ordered broadcast with no permission
                // required.
                SendOrderedBroadcast(broadcast, null);
            }
            catch (Exception)
            {
            }
        }
    }
}
