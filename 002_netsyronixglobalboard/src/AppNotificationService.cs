using Android.Content;
using Firebase.Iid;

namespace net.syronix.globalboard
{
	/// <summary>
	/// Push registration: keeps the device's push token where SeldeMex.Global.GetNotificationToken
	/// reads it. A new token is marked as pending; the login calls send it, and for a signed-in
	/// user SyncService's "notification" command registers it.
	/// </summary>
	public static class AppNotificationService
	{
		public static void Register(Context context)
		{
			string token = FirebaseInstanceId.Instance.Token;
			if (string.IsNullOrEmpty(token) || token == SeldeMex.Global.GetNotificationToken())
				return;

			SeldeMex.Global.SetStringPreference(SeldeMex.Global.PNGeneral, SeldeMex.Global.PKNotificationToken, token);
			SeldeMex.Global.SetRegisterForPushNotification(true);
			if (Global.IsUserLoggedIn())
			{
				Intent intent = new Intent(context, MainApp.INST.TypeSyncService);
				intent.PutExtra(SeldeMex.StarterService.ServiceCmdKey, "notification");
				MainApp.INST.InitService(intent);
			}
		}
	}
}
