using System;
using Android.App;
using Android.Content;
using Android.Support.V4.Content;

using Android.OS;
using Android.Media;

using Microsoft.WindowsAzure.MobileServices.Sync;
using Java.Net;
using System.Linq.Expressions;

namespace SeldeMex
{
    public class BaseIntentService : IntentService
    {
        protected PowerManager.WakeLock WakeLock;
        protected string ServiceCommand;

        public BaseIntentService (string serviceIdentifier) : base (serviceIdentifier)
        {
        }

        /// <summary>
        /// Subclasses should call this first so ServiceCommand is set before they use it.
        /// </summary>
        protected override void OnHandleIntent (Intent intent)
        {
            ServiceCommand = intent.GetStringExtra (StarterService.ServiceCmdKey);
        }

        /// <summary>
        /// A partial wake lock keeps the CPU running while the screen is off. Any failure returns
        /// false and leaves the service without the lock.
        /// </summary>
        protected bool AcquireWakeLock ()
        {
            try
            {
                PowerManager pm = PowerManager.FromContext (Application);
                WakeLock = pm.NewWakeLock (WakeLockFlags.Partial, "SeldeMex.IntentService.WakeLockTag");
                WakeLock.Acquire ();
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Clearing the field after release makes a second call do nothing, rather than releasing
        /// the lock twice.
        /// </summary>
        protected void ReleaseWakeLock ()
        {
            if  (WakeLock != null)
            {
                WakeLock.Release ();
                WakeLock = null;
            }
        }

        /// <summary>
        /// The local broadcast is always sent first. Strategies 2, 3 and 4 also send an app-wide
        /// ordered broadcast. Strategy 3 skips it when the retry-suppress marker is set, but this
        /// intent is new and never carries that extra, so the check never matches here.
        /// </summary>
        public void BroadcastCompletion (string action, int backupStrategy, int code, string key = "")
        {
            try
            {
                Intent broadcast = new Intent (action);
                broadcast.PutExtra (Global.ExtraCode, code);
                broadcast.PutExtra (Global.ExtraKey, key);

                LocalBroadcastManager.GetInstance(Application).SendBroadcastSync(broadcast);
                if (backupStrategy == 4)
                {
                    SendOrderedBroadcast(broadcast, null);
                }
                else if (backupStrategy == 2)
                {
                    SendOrderedBroadcast(broadcast, null);
                }
                else if (backupStrategy == 3)
                {
                    if (broadcast.GetStringExtra(Global.ExtraParam) != Global.ExtraParamSuppressRetry)
                    {
                        SendOrderedBroadcast(broadcast, null);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void BroadcastCompletion (Intent intent, int backupStrategy)
        {
            try
            {
                // Unlike the other overload, strategy 4 here sends only the ordered broadcast and
                // skips the local one.
                if (backupStrategy == 4)
                {
                    SendOrderedBroadcast(intent, null);
                }
                else
                {
                    LocalBroadcastManager.GetInstance(Application).SendBroadcastSync(intent);
                    if (backupStrategy == 2)
                    {
                        SendOrderedBroadcast(intent, null);
                    }
                    else if (backupStrategy == 3)
                    {
                        if (intent.GetStringExtra(Global.ExtraParam) != Global.ExtraParamSuppressRetry)
                        {
                            SendOrderedBroadcast(intent, null);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
