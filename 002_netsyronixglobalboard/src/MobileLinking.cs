/*
 * Shows the user's linked mobile number with Change and Unlink buttons, or a prompt and a Link
 * button when MainApp.INST.LinkedMobile is empty. Link and Change both open LinkMobile; OnResume
 * redraws from LinkedMobile, so returning from that screen shows the new state. Unlink asks for
 * confirmation, then calls ApiRemoveUserMobile under a progress indicator with the orientation
 * locked.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using SeldeMex;
using Windows.Data.Json;
using Android.Views;

namespace net.syronix.globalboard
{
	[Activity (Label = "Mobile Linking", Icon = "@drawable/ic_launcher", ScreenOrientation = ScreenOrientation.Portrait, Theme= "@style/Theme.AppTheme")]			
	public class MobileLinking  : AppCompatActivity
	{
		TextView tvMobileNo;
		LinearLayout llMobNo;
		LinearLayout llNomoblinked;
		LinearLayout llbtn;

		Button btnLinkMobile;
		Button btnChange;
		Button btnUnlink;

		/// <summary>
		/// Non-null only while an unlink request runs; OnStop cancels and clears it, which
		/// RemoveMobileLink reads as a sign to skip its result.
		/// </summary>
		ProgressIndicator prg;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView (Resource.Layout.MobileLink);

			SupportActionBar.SetHomeButtonEnabled (true);
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);

			tvMobileNo = FindViewById<TextView> (Resource.Id.linkedMob);
			llMobNo =  FindViewById<LinearLayout> (Resource.Id.mobNoView);
			llNomoblinked =  FindViewById<LinearLayout> (Resource.Id.noMobView);
			btnLinkMobile =  FindViewById<Button> (Resource.Id.linkMobBtn);
			btnChange =  FindViewById<Button> (Resource.Id.changeMob);
			btnUnlink =  FindViewById<Button> (Resource.Id.unlinkMob);
			llbtn =  FindViewById<LinearLayout> (Resource.Id.btnLinkMobilell);

			btnLinkMobile.Click += (b, c) => 
			{
				StartActivity(new Intent(this,typeof(LinkMobile)));			
			}; 

			btnChange.Click += (b, c) => 
			{
				StartActivity(new Intent(this,typeof(LinkMobile)));			
			}; 

			btnUnlink.Click += (b, c) => 
			{
				InitRemoveMobileLink();
			}; 
		}

		/// <summary>
		/// Reads only MainApp.INST.LinkedMobile; a null or empty value counts as no linked number.
		/// </summary>
		void UpdateUiControls()
		{
			if(string.IsNullOrEmpty(MainApp.INST.LinkedMobile))
			{
				llMobNo.Visibility = ViewStates.Gone;
				llbtn.Visibility = ViewStates.Gone;
				llNomoblinked.Visibility = ViewStates.Visible;
				btnLinkMobile.Visibility = ViewStates.Visible;
			}
			else
			{
				llNomoblinked.Visibility = ViewStates.Gone;
				btnLinkMobile.Visibility = ViewStates.Gone;
				tvMobileNo.Text = MainApp.INST.LinkedMobile;
				llMobNo.Visibility = ViewStates.Visible;
				llbtn.Visibility = ViewStates.Visible;
			}


		}

		/// <summary>
		/// Returns true for every item, so all menu selections count as handled; only Home acts,
		/// closing the screen.
		/// </summary>
		public override  bool OnOptionsItemSelected(IMenuItem item)
		{
			int id = item.ItemId;

			if (id == Android.Resource.Id.Home)
			{
				Finish();
			}

			return true;
		}

		protected override void OnResume()
		{
			base.OnResume();
			UpdateUiControls();
		}

		void InitRemoveMobileLink()
		{
			var alertDlg = new SimpleAlertDialog(this, -1, "Unlink the mobile number " + MainApp.INST.LinkedMobile + "?");
			alertDlg.SetPromptIcon(Resource.Drawable.icon);
			alertDlg.SetPositiveButton("Remove", (b, c) =>
				{
					RemoveMobileLink();
				});
			// The Cancel handler is empty, so only Remove leads on to RemoveMobileLink.
			alertDlg.SetNegativeButton("Cancel", (b, c) =>
				{
				});
			alertDlg.Display(true);
		}

		/// <summary>
		/// Runs on the UI thread and awaits the request through the progress indicator's WebReq. If
		/// OnStop cleared prg meanwhile, neither the refresh nor the error toast happens, but the
		/// orientation lock is still released.
		/// </summary>
		async void RemoveMobileLink()
		{
			Global.LockScreenOrientation(this);

			prg = new ProgressIndicator(this);
			prg.Show("Unlinking mobile...");

			var api = new ApiRemoveUserMobile(MainApp.INST);

			await api.ExecuteAsync(prg.WebReq);

			if (prg != null)
			{
				switch(api.ResultCode)
				{
				case ResultCodeCode.OK:
					// On success the view is redrawn from whatever LinkedMobile now holds.
					RunOnUiThread(() => 
						{
							UpdateUiControls();
						});
					break;

				default:
					RunOnUiThread(() =>
						{
							Toast.MakeText(this, Global.GetDefaultErrorMessage(api.ResultCode), ToastLength.Short).Show();
						});
					break;
				}

				// If Cancel throws, the exception is ignored and prg keeps its value.
				try
				{
					prg.Cancel();
					prg = null;
				}
				catch(Exception)
				{}
			}

			Global.ReleaseScreenOrientationLock(this);
		}


		protected override void OnStop ()
		{
			base.OnStop();

			// Cancelling and clearing prg here makes an unfinished RemoveMobileLink skip its
			// result handling.
			if(prg != null)
			{
				try
				{
					prg.Cancel();
					prg = null;
				}
				catch(Exception)
				{
				}				
			}	
		}
	}

}
