/*
 * Launcher activity that sets no layout. OnCreate checks write access to external storage, asking
 * for it at runtime on API 23 and later, and every outcome ends in OnWriteExternalDataPermission.
 * With access, that method resets the data folder, registers for notifications, opens the screen
 * that fits the sign-in state and starts the background service. Without access it shows a toast.
 * In both cases the activity finishes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Net;
using Android.Util;

using SeldeMex;

namespace net.syronix.globalboard
{
	[Activity (Label = "Global Board", MainLauncher = true, Icon = "@drawable/ic_launcher", Theme="@style/Theme.AppTheme", ScreenOrientation=ScreenOrientation.Portrait)]			
	public class MainActivity : Android.Support.V7.App.AppCompatActivity
	{
		/// <summary>
		/// Request code matched in OnRequestPermissionsResult. It is separate from the PERMISSION_
		/// status values, where 2 means granted.
		/// </summary>
		public const int PERM_WRITE_EXT_DATA = 2;

		public const int PERMISSION_NOT_NEEDED = 0;
		public const int PERMISSION_ALREADY_EXIT = 1;
		public const int PERMISSION_GRANTED = 2;
		public const int PERMISSION_DENIED = 3;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			this.CheckWriteExternalDataPermission ();
		}


		/// <summary>
		/// A status outside the four constants skips both branches but still finishes the activity.
		/// </summary>
		public virtual  void OnWriteExternalDataPermission(int status)
		{
			if (status == PERMISSION_GRANTED
				|| status == PERMISSION_ALREADY_EXIT
				|| status == PERMISSION_NOT_NEEDED) {

				MainApp.INST.ResetDataStorageFolder ();

				AppNotificationService.Register(this);

				// Signed-in admins go to Verification and other signed-in users go to HomeTab.
				// Otherwise the NotLoggedinYet preference, which is true when it was never set,
				// chooses the introduction over the login choices.
				if (Global.IsUserLoggedIn ()) {
					if( (MainApp.INST).LoggedInUserType == UserRole.Admin){
						Intent intent = new Intent (this, typeof(Verification));
						intent.AddFlags (ActivityFlags.ClearTop);
						this.StartActivity (intent);
					}
					else {
						Intent intent = new Intent (this, typeof(HomeTab));
						intent.AddFlags (ActivityFlags.ClearTop);
						this.StartActivity (intent);
					}
				} else if (SeldeMex.Global.GetBoolPreference ("General", "NotLoggedinYet", true)) {					
					StartActivity (new Intent (this, typeof(Introduction)));
				} else {					
					StartActivity (new Intent (this, typeof(LoginOptions)));
				}

				// The service is started on every permitted launch, after the next screen has been
				// requested.
				Intent srv = new Intent (Android.App.Application.Context, typeof(SeldeMex.AppService));
				srv.PutExtra (StarterService.ServiceCmdKey, StringTable.Get(13808));
				MainApp.INST.InitService (srv);

			} else if (status == PERMISSION_DENIED) {
				Toast.MakeText (this,"Permission denied. App will not start.", ToastLength.Long).Show();		
			}

			this.Finish ();
			return;
		}


		public void CheckWriteExternalDataPermission()
		{
			if ((int)Build.VERSION.SdkInt >= 23) {

				if (this.CheckSelfPermission (Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted) {
					OnWriteExternalDataPermission(MainActivity.PERMISSION_ALREADY_EXIT);
				}else{
					this.RequestPermissions(new string[]{Android.Manifest.Permission.WriteExternalStorage},MainActivity.PERM_WRITE_EXT_DATA);
				}

			} else {
				// Older than M, all permissions are granted at install.
				OnWriteExternalDataPermission(MainActivity.PERMISSION_NOT_NEEDED);
			}
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
			if (requestCode == MainActivity.PERM_WRITE_EXT_DATA)
			{
				// A null or empty result array is treated as a denial.
				if (grantResults != null && grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
				{		
					OnWriteExternalDataPermission(MainActivity.PERMISSION_GRANTED);
				}				
				else
				{
					OnWriteExternalDataPermission(MainActivity.PERMISSION_DENIED);
				}
			}
		}
	}
}
