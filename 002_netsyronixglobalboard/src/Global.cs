using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace net.syronix.globalboard
{
	/// <summary>
	/// Screen-side helpers; the shared ones live in SeldeMex.Global.
	/// </summary>
	public static class Global
	{
		public static bool IsUserLoggedIn()
		{
			return !string.IsNullOrEmpty(MainApp.INST.LoggedInUserId);
		}

		/// <summary>
		/// Later starts skip the introduction and open LoginOptions.
		/// </summary>
		public static void DisableIntroductionScreen()
		{
			SeldeMex.Global.SetBoolPreference(SeldeMex.Global.PNGeneral, SeldeMex.Global.PKNotLoggedinYet, false);
		}

		/// <summary>
		/// Ends the session on the server and on this device, then shows LoginOptions alone.
		/// </summary>
		public static async void Logout(Activity act)
		{
			await new SeldeMex.ApiLogout(MainApp.INST).ExecuteAsync(MainApp.INST.WebRequestUI);
			MainApp.INST.EndTheSession();
			ShowLoginOptions(act);
		}

		public static void LogoutIfSessionIsExpired(Activity act)
		{
			if (!IsUserLoggedIn())
				ShowLoginOptions(act);
		}

		static void ShowLoginOptions(Activity act)
		{
			Intent intent = new Intent(act, typeof(LoginOptions));
			intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
			act.StartActivity(intent);
			act.Finish();
		}

		/// <summary>
		/// Deletes a board's posts and their files from this device and refreshes its summary.
		/// </summary>
		public static void DeletePosts(Context context, string boardId)
		{
			try
			{
				SeldeMex.DAL dal = new SeldeMex.DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
				SeldeMex.AppService.DeleteBoardPostsFromLocalDb(dal, boardId, MainApp.INST.SPBoardPostImagesPath, MainApp.INST.SPBoardPostImagesThumbnailsPath);
				SeldeMex.Global.ResetBoardUnreadCount(boardId, dal);
				SeldeMex.Global.UpdateBoardPostSummary(boardId, dal);
			}
			catch (Exception)
			{
			}
			Intent intent = new Intent(SeldeMex.StringTable.Get(14494));
			intent.PutExtra(SeldeMex.Global.ExtraCode, 200);
			intent.PutExtra(SeldeMex.Global.ExtraKey, boardId);
			Android.Support.V4.Content.LocalBroadcastManager.GetInstance(context).SendBroadcastSync(intent);
		}

		public static void RemoveLogoutNotification(Context context)
		{
			((NotificationManager)context.GetSystemService(Context.NotificationService)).Cancel(GlobalBroadcastReceiver.NIdLogout);
		}

		/// <summary>
		/// Arms the periodic sync of the signed-in user, first run after delayMs; the pending
		/// intent is the one SeldeMex.Global.CancelSyncUpdateAlarm cancels.
		/// </summary>
		public static void SetSyncUpdateAlarm(Context context, long delayMs)
		{
			if (!IsUserLoggedIn())
				return;

			Intent intent = new Intent(Application.Context, MainApp.INST.TypeSyncService)
				.PutExtra("user_id", MainApp.INST.LoggedInUserId)
				.PutExtra("sync_type", Context.AlarmService);
			PendingIntent pendingIntent = PendingIntent.GetService(Application.Context, 1234509876, intent, PendingIntentFlags.UpdateCurrent);
			AlarmManager manager = (AlarmManager)context.GetSystemService(Context.AlarmService);
			manager.SetRepeating(AlarmType.ElapsedRealtimeWakeup, SystemClock.ElapsedRealtime() + delayMs, SeldeMex.Global.TISynchUpdatesInSec * 1000L, pendingIntent);
		}

		public static void ResetSyncUpdateAlarm(Context context)
		{
			SeldeMex.Global.CancelSyncUpdateAlarm(MainApp.INST.LoggedInUserId, MainApp.INST);
			SetSyncUpdateAlarm(context, 0);
		}

		public static void LockScreenOrientation(Activity act)
		{
			SeldeMex.Global.LockScreenOrientation(act);
		}

		public static void ReleaseScreenOrientationLock(Activity act)
		{
			SeldeMex.Global.ReleaseScreenOrientationLock(act);
		}

		public static void TakeUserToAppPageInPlayStore(Activity act)
		{
			act.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + act.PackageName)));
		}

		public static void DefaultErrorHandler(Activity act, string identifier, int code, Intent intent)
		{
			string msg = SeldeMex.Global.GetDefaultErrorMessage(code);
			if (string.IsNullOrEmpty(msg))
				msg = "Operation failed.";
			Toast.MakeText(act, msg, ToastLength.Long).Show();
		}

		/// <summary>
		/// Adds the result broadcasts of AppService's commands to a screen's filter.
		/// </summary>
		public static void InitAppIntentFilter(IntentFilter filter)
		{
			foreach (int action in new[] { 3142, 3378, 3774, 1058, 14494, 14520, 14546, 1638, 15096, 15614, 2968, 2446, 16124, 16394, 3156 })
				filter.AddAction(SeldeMex.StringTable.Get(action));
		}

		/// <summary>
		/// The notification sound chosen in the settings; null keeps the default sound.
		/// </summary>
		public static Android.Net.Uri GetNotificationSoundUri(Context context)
		{
			string sound = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context).GetString("prefNotificationSound", string.Empty);
			return string.IsNullOrEmpty(sound) ? null : Android.Net.Uri.Parse(sound);
		}

		public static bool IsSetToVibrate(Context context)
		{
			return Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context).GetBoolean("prefVibrate", true);
		}

		// The library's checks and messages, under the names the member screens call.

		public static bool IsEmailValid(string email)
		{
			return SeldeMex.Global.IsEmailValid(email);
		}

		public static bool IsUserNameValid(string name)
		{
			return SeldeMex.Global.IsUserNameValid(name);
		}

		public static string GetDefaultErrorMessage(int code)
		{
			return SeldeMex.Global.GetDefaultErrorMessage(code);
		}

		public static void CrossCheckBoardMembership(Context context, string boardId, SeldeMex.Instance inst)
		{
			SeldeMex.Global.CrossCheckBoardMembership(context, boardId, inst);
		}
	}
}
