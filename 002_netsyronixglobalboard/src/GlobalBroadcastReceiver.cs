/*
 * Receives system boot and package-update broadcasts plus the app's own event broadcasts, and
 * turns each event into a status-bar notification. OnReceive switches on the intent action. System
 * actions re-arm the sync alarm through Global. Each app event goes to a handler that builds the
 * intent of the activity to open on tap, then passes it to one of two SendNotification overloads.
 * Handlers pass either a plain Intent, which SendNotification wraps itself, or, on Honeycomb and
 * later, a PendingIntent built with a back stack. Each handled event type has a fixed notification
 * id.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Support.V4.App;
using SeldeMex;

namespace net.syronix.globalboard
{
    /// <summary>
    /// These attributes register the receiver in the manifest. The second filter has priority
    /// -1000, so for ordered broadcasts of its actions this receiver runs after any receiver with a
    /// higher priority. BoardUnsubscribed, PasswordIsReset and CreateBoard are filtered but have no
    /// case of their own, so they fall to the default branch.
    /// </summary>
    [BroadcastReceiver(Exported = false)]
    [IntentFilter(new[] { Intent.ActionBootCompleted, Intent.ActionPackageReplaced, Intent.ActionMyPackageReplaced })]
    [IntentFilter(new[] { "GiveUpPostingRight", "BoardUnsubscribed", "FollowBoard", "PostRightAcquired", "OwnershipAcquired", "NewPostReceived", "PostRightRevoked", "PasswordIsReset", "Logout", "MemberRemoved", "CreateBoard", "InfoMessage" }, Priority = -1000)]

    public class GlobalBroadcastReceiver : BroadcastReceiver
    {
        // Notification ids, also used as PendingIntent request codes. Notify with an id that is
        // already showing replaces that notification, so a second event of the same kind updates
        // the earlier one instead of adding another.
        public const int NIdDefault = 0;
        public const int NIdNewPostReceived = 1;
        public const int NIdPostRightAcquired = 2;
        public const int NIdPostRightGivenUp = 3;
        public const int NIdBoardFollowed = 4;
        public const int NIdBoardOwnershipAcquired = 5;
        public const int NIdBoardOwnershipTransferred = 6;
        public const int NIdPostRightRevoked = 7;
        public const int NIdLogout = 8;
        public const int NIdMemberRemoved = 9;
        public const int NIdInfoMessage = 10;
        public const int NIdAlertMessage = 11;
        public const int NIdAppUpdateRequired = 12;

        // Runs on the main thread for every matching broadcast. Any exception thrown while
        // handling it is caught and dropped, so nothing propagates out of this method.
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                string action = intent.Action;

                switch (action)
                {
                    // After boot, registers the notification service and sets the sync alarm with
                    // 60000, against 0 in the update branches below. SetResult records an OK
                    // result for ordered delivery.
                    case Android.Content.Intent.ActionBootCompleted:
                        AppNotificationService.Register(context);
                        Global.SetSyncUpdateAlarm(context, 60000L);
                        SetResult(Result.Ok, null, null);
                        break;
                    case Android.Content.Intent.ActionMyPackageReplaced:
                        Global.SetSyncUpdateAlarm(context, 0);
                        SetResult(Result.Ok, null, null);
                        break;
                    // This action is sent when any package is replaced. The data string names that
                    // package, so the alarm is reset only when the string contains this app's
                    // package name.
                    case Android.Content.Intent.ActionPackageReplaced:
                        String dataString = intent.DataString;
                        if (dataString.Contains(context.PackageName))
                        { // we updated
                            Global.SetSyncUpdateAlarm(context, 0);
                        }
                        SetResult(Result.Ok, null, null);
                        break;
                    case "NewPostReceived":
                        NewPostReceived(context, intent);
                        break;
                    case "GiveUpPostingRight":
                        GivenUpPostRight(context, intent);
                        break;
                    case "PostRightAcquired":
                        PostRightAcquired(context, intent);
                        break;
                    case "FollowBoard":
                        BoardFollowed(context, intent);
                        break;
                    case "OwnershipAcquired":
                        OwnershipAcquired(context, intent);
                        break;
                    case "PostRightRevoked":
                        PostRightRevoked(context, intent);
                        break;
                    case "Logout":
                        Logout(context, intent);
                        break;
                    case "MemberRemoved":
                        MemberRemoved(context, intent);
                        break;
                    case "InfoMessage":
                        // An info message needs a non-empty gMsg; without one, nothing is shown. A
                        // missing title becomes "Information", and the received intent itself is
                        // wrapped as the tap target.
                        String infoMsg = intent.GetStringExtra("gMsg");

                        String infoTitle = intent.GetStringExtra("title");
                        if (String.IsNullOrEmpty(infoMsg))
                            break;

                        if (String.IsNullOrEmpty(infoTitle))
                            infoTitle = "Information";

                        SendNotification(context, intent, NIdInfoMessage, infoMsg, infoTitle);
                        break;
                    default:
                        // Any other action shows gMsg under id 0 when it is present. All such
                        // events share that id, so each one replaces the previous one.
                        String summary = intent.GetStringExtra("gMsg");
                        if(!String.IsNullOrEmpty(summary))
                            SendNotification(context, intent, NIdDefault, summary, "Information");
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        // Picks the tap target from the boardId extra: the home tab when it is absent, or the
        // board's post list when it is present. Either way the notification uses
        // NIdNewPostReceived.
        private static void NewPostReceived(Context context, Intent intent)
        {
            String title = intent.GetStringExtra("title");

            // A blank or missing title falls back to a generic plural title.
            if (String.IsNullOrEmpty(title))
                title = "New post(s) received.";

            String msg = intent.GetStringExtra("gMsg");
            String boardId = intent.GetStringExtra("boardId");
            if(String.IsNullOrEmpty(boardId))
            {
                using (Intent hIntent = new Intent(context, typeof(HomeTab)))
                {
                    // ClearTop brings an existing HomeTab forward and finishes the activities
                    // above it, instead of stacking a new instance on top.
                    hIntent.AddFlags(Android.Content.ActivityFlags.ClearTop);

                    SendNotification(context, hIntent, NIdNewPostReceived, msg, title);
                }
            }
            else
            {
                // The count is passed on as a string extra, e.g. 3 becomes "3", so BoardPosts has
                // to read it with a string getter. A missing count gives "0".
                int unreadCount = intent.GetIntExtra("unreadCount", 0);

                using (Intent pIntent = new Intent(context, typeof(BoardPosts)))
                {
                    pIntent.PutExtra("boardId", boardId);
                    pIntent.PutExtra("unreadCount", unreadCount.ToString());
                    pIntent.PutExtra("src", "notification");
                    pIntent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                    // ExcludeFromRecents keeps a task started from this intent out of the
                    // recent-apps list.
                    pIntent.AddFlags(Android.Content.ActivityFlags.ExcludeFromRecents);

                    // From Honeycomb on, the intent is wrapped with the parent activities declared
                    // for BoardPosts, so Back from the opened board leads to those parents rather
                    // than out of the app. Older versions get the bare intent, which
                    // SendNotification wraps as OneShot.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                    {
                        Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(context);
                        stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(BoardPosts)));
                        stackBuilder.AddNextIntent(pIntent);
                        // The notification's id is the request code, so each notification keeps
                        // its own tap target; UpdateCurrent gives a repeated one the newest extras.
                        PendingIntent pt = stackBuilder.GetPendingIntent(NIdNewPostReceived, (int)PendingIntentFlags.UpdateCurrent);
                        SendNotification(context, pt, NIdNewPostReceived, msg, title);
                    }
                    else
                    {
                        SendNotification(context, pIntent, NIdNewPostReceived, msg, title);
                    }
                }
            }

            // The app-wide flag is set after either branch, whether or not a board id was given.
            MainApp.INST.IsNewPostNotificationExist = true;
        }

        // Opens PostingRightName for the board named by the boardId and boardDn extras. It mirrors
        // GivenUpPostRight but uses its own id, so a grant notice and a release notice can be on
        // screen together.
        private static void PostRightAcquired(Context context, Intent intent)
        {
            String msg = intent.GetStringExtra("gMsg");

            using (Intent pIntent = new Intent(context, typeof(PostingRightName)))
            {
                pIntent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                pIntent.AddFlags(Android.Content.ActivityFlags.ExcludeFromRecents);
                // Both extras are passed through unchecked; a missing one is put as null.
                pIntent.PutExtra("boardId", intent.GetStringExtra("boardId"));
                pIntent.PutExtra("boardDn", intent.GetStringExtra("boardDn"));

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(context);
                    stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(PostingRightName)));
                    stackBuilder.AddNextIntent(pIntent);
                    PendingIntent pt = stackBuilder.GetPendingIntent(NIdPostRightAcquired, (int)PendingIntentFlags.UpdateCurrent);
                    SendNotification(context, pt, NIdPostRightAcquired, msg, "Post right acquired.");
                }
                else
                {
                    SendNotification(context, pIntent, NIdPostRightAcquired, msg, "Post right acquired.");
                }
            }
        }

        // Handles the GiveUpPostingRight action. It opens the same PostingRightName screen as
        // PostRightAcquired, but under NIdPostRightGivenUp and with a "released" title.
        private static void GivenUpPostRight(Context context, Intent intent)
        {
            String msg = intent.GetStringExtra("gMsg");

            using (Intent pIntent = new Intent(context, typeof(PostingRightName)))
            {
                pIntent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                pIntent.AddFlags(Android.Content.ActivityFlags.ExcludeFromRecents);
                pIntent.PutExtra("boardId", intent.GetStringExtra("boardId"));
                pIntent.PutExtra("boardDn", intent.GetStringExtra("boardDn"));

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(context);
                    stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(PostingRightName)));
                    stackBuilder.AddNextIntent(pIntent);
                    PendingIntent pt = stackBuilder.GetPendingIntent(NIdPostRightGivenUp, (int)PendingIntentFlags.UpdateCurrent);
                    SendNotification(context, pt, NIdPostRightGivenUp, msg, "Post right released.");
                }
                else
                {
                    SendNotification(context, pIntent, NIdPostRightGivenUp, msg, "Post right released.");
                }
            }
        }

        // Revocation leads to the board's profile rather than to the posting-right screen, and
        // carries only boardId.
        private static void PostRightRevoked(Context context, Intent intent)
        {
            String msg = intent.GetStringExtra("gMsg");

            using (Intent pIntent = new Intent(context, typeof(BoardProfile)))
            {
                pIntent.PutExtra("boardId", intent.GetStringExtra("boardId"));
                pIntent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                pIntent.AddFlags(Android.Content.ActivityFlags.ExcludeFromRecents);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(context);
                    stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(BoardProfile)));
                    stackBuilder.AddNextIntent(pIntent);
                    PendingIntent pt = stackBuilder.GetPendingIntent(NIdPostRightRevoked, (int)PendingIntentFlags.UpdateCurrent);
                    SendNotification(context, pt, NIdPostRightRevoked, msg, "Post right revoked.");
                }
                else
                {
                    SendNotification(context, pIntent, NIdPostRightRevoked, msg, "Post right revoked.");
                }
            }
        }

        // Uses the same BoardProfile target as a revocation, under its own id, so both notices can
        // be shown at once.
        private static void MemberRemoved(Context context, Intent intent)
        {
            String msg = intent.GetStringExtra("gMsg");

            using (Intent pIntent = new Intent(context, typeof(BoardProfile)))
            {
                pIntent.PutExtra("boardId", intent.GetStringExtra("boardId"));
                pIntent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                pIntent.AddFlags(Android.Content.ActivityFlags.ExcludeFromRecents);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(context);
                    stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(BoardProfile)));
                    stackBuilder.AddNextIntent(pIntent);
                    PendingIntent pt = stackBuilder.GetPendingIntent(NIdMemberRemoved, (int)PendingIntentFlags.UpdateCurrent);
                    SendNotification(context, pt, NIdMemberRemoved, msg, "Board membership removed.");
                }
                else
                {
                    SendNotification(context, pIntent, NIdMemberRemoved, msg, "Board membership removed.");
                }
            }
        }

        // Success means a code extra of exactly 200. A missing code reads as 0 and takes the
        // failure path. Both outcomes post under NIdBoardFollowed, so a later result replaces an
        // earlier one.
        private static void BoardFollowed(Context context, Intent intent)
        {
            if (intent.GetIntExtra("code", 0) == 200)
            {
                String msg = intent.GetStringExtra("gMsg");

                using (Intent pIntent = new Intent(context, typeof(BoardProfile)))
                {
                    // On success the board id arrives in the key extra, not in boardId as with the
                    // other events.
                    pIntent.PutExtra("boardId", intent.GetStringExtra("key"));
                    pIntent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                    pIntent.AddFlags(Android.Content.ActivityFlags.ExcludeFromRecents);

                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                    {
                        Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(context);
                        stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(BoardProfile)));
                        stackBuilder.AddNextIntent(pIntent);
                        PendingIntent pt = stackBuilder.GetPendingIntent(NIdBoardFollowed, (int)PendingIntentFlags.UpdateCurrent);
                        SendNotification(context, pt, NIdBoardFollowed, msg, "Started following new board.");
                    }
                    else
                    {
                        SendNotification(context, pIntent, NIdBoardFollowed, msg, "Started following new board.");
                    }
                }
            }
            else
            {
                String msg = intent.GetStringExtra("gMsg");

                // A failed request opens the home tab with no board id, through the plain-intent
                // overload on every version.
                using (Intent pIntent = new Intent(context, typeof(HomeTab)))
                {
                    pIntent.AddFlags(Android.Content.ActivityFlags.ClearTop);

                    SendNotification(context, pIntent, NIdBoardFollowed, msg, "Follow board request failed.");
                }
            }
        }

        // Opens the profile of the board whose ownership was acquired. The boardId extra is passed
        // on unchecked, so a missing id travels as null.
        private static void OwnershipAcquired(Context context, Intent intent)
        {
            String msg = intent.GetStringExtra("gMsg");

            using (Intent pIntent = new Intent(context, typeof(BoardProfile)))
            {
                pIntent.PutExtra("boardId", intent.GetStringExtra("boardId"));
                pIntent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                pIntent.AddFlags(Android.Content.ActivityFlags.ExcludeFromRecents);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(context);
                    stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(BoardProfile)));
                    stackBuilder.AddNextIntent(pIntent);
                    PendingIntent pt = stackBuilder.GetPendingIntent(NIdBoardOwnershipAcquired, (int)PendingIntentFlags.UpdateCurrent);
                    SendNotification(context, pt, NIdBoardOwnershipAcquired, msg, "Board ownership acquired.");
                }
                else
                {
                    SendNotification(context, pIntent, NIdBoardOwnershipAcquired, msg, "Board ownership acquired.");
                }
            }
        }

        // The notification only carries the logout request: tapping it opens HomeTab with cmd set
        // to logout. It always goes through the plain-intent overload, so the tap is OneShot.
        private static void Logout(Context context, Intent intent)
        {
            String msg = intent.GetStringExtra("gMsg");

            using (Intent pIntent = new Intent(context, typeof(HomeTab)))
            {
                pIntent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                pIntent.PutExtra("cmd", "logout");
                SendNotification(context, pIntent, NIdLogout, msg, "You are logged out.");
            }
        }

        // Wraps a plain activity intent in a OneShot pending intent, so a tap works only once.
        // The notification's id is the request code, so each notification keeps its own tap target.
        private static void SendNotification(Context context, Intent intent, int id, string msg, string title = "")
        {
            PendingIntent pIntent = PendingIntent.GetActivity(context, id, intent, PendingIntentFlags.OneShot);

            // BigTextStyle lets the full message show when the notification is expanded. The
            // collapsed view shows msg as content text under the same title.
            var bigText = new NotificationCompat.BigTextStyle();
            bigText.BigText(msg);
            bigText.SetBigContentTitle(title);

            // From Android O a notification must name a channel. Earlier versions have no channels
            // and use the builder constructor that takes none.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channelId = "evtnotification";

                // AutoCancel removes the notification from the status bar once it is tapped.
                var builder = new NotificationCompat.Builder(context, channelId)
                    .SetSmallIcon(Resource.Drawable.icon)
                    .SetContentTitle(title)
                    .SetContentText(msg)
                    .SetStyle(bigText)
                    .SetAutoCancel(true);

                // A null sound URI leaves the builder's sound unset.
                var alertSnd = Global.GetNotificationSoundUri(context);
                if (alertSnd != null)
                    builder.SetSound(alertSnd);

                if (Global.IsSetToVibrate(context))
                {
                    // Only the vibrate default is turned on, so the sound stays whatever was set
                    // above.
                    builder.SetDefaults((int)NotificationDefaults.Vibrate);
                }

                builder.SetContentIntent(pIntent);

                NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                // Creating the channel on every post is allowed. For an id that already exists,
                // the system keeps the settings already in place, such as importance.
                var chn = new NotificationChannel(channelId, "Event notification", NotificationImportance.High);
                notificationManager.CreateNotificationChannel(chn);

                notificationManager.Notify(id, builder.Build());
            }
            else
            {
                // Before O there are no channels, so the sound and vibrate settings below apply
                // directly to this notification.
                var builder = new NotificationCompat.Builder(context)
                    .SetSmallIcon(Resource.Drawable.icon)
                    .SetContentTitle(title)
                    .SetContentText(msg)
                    .SetStyle(bigText)
                    .SetAutoCancel(true);

                var alertSnd = Global.GetNotificationSoundUri(context);
                if (alertSnd != null)
                    builder.SetSound(alertSnd);

                if (Global.IsSetToVibrate(context))
                {
                    builder.SetDefaults((int)NotificationDefaults.Vibrate);
                }

                builder.SetContentIntent(pIntent);

                NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

                notificationManager.Notify(id, builder.Build());
            }
        }

        // Builds the same notification as the Intent overload, but uses the caller's PendingIntent
        // as it is. Its request code and flags, UpdateCurrent in this class, decide how taps and
        // repeated extras behave, instead of OneShot.
        private static void SendNotification(Context context, PendingIntent intent, int id, string msg, string title = "")
        {
            var bigText = new NotificationCompat.BigTextStyle();
            bigText.BigText(msg);
            bigText.SetBigContentTitle(title);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channelId = "evtnotification";

                var builder = new NotificationCompat.Builder(context, channelId)
                    .SetSmallIcon(Resource.Drawable.icon)
                    .SetContentTitle(title)
                    .SetContentText(msg)
                    .SetStyle(bigText)
                    .SetAutoCancel(true);

                var alertSnd = Global.GetNotificationSoundUri(context);
                if (alertSnd != null)
                    builder.SetSound(alertSnd);

                if (Global.IsSetToVibrate(context))
                {
                    builder.SetDefaults((int)NotificationDefaults.Vibrate);
                }

                builder.SetContentIntent(intent);

                NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                var chn = new NotificationChannel(channelId, "Event notification", NotificationImportance.High);
                notificationManager.CreateNotificationChannel(chn);

                notificationManager.Notify(id, builder.Build());
            }
            else
            {
                var builder = new NotificationCompat.Builder(context)
                    .SetSmallIcon(Resource.Drawable.icon)
                    .SetContentTitle(title)
                    .SetContentText(msg)
                    .SetStyle(bigText)
                    .SetAutoCancel(true);

                var alertSnd = Global.GetNotificationSoundUri(context);
                if (alertSnd != null)
                    builder.SetSound(alertSnd);

                if (Global.IsSetToVibrate(context))
                {
                    builder.SetDefaults((int)NotificationDefaults.Vibrate);
                }

                builder.SetContentIntent(intent);

                NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

                notificationManager.Notify(id, builder.Build());
            }
        }

    }
}
