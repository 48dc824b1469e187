using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

namespace net.syronix.globalboard
{
	/// <summary>
	/// First screen of a signed-out user: sign in with an email account, or register one.
	/// </summary>
	[Activity(Label = "Global Board", Theme = "@style/Theme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
	public class LoginOptions : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.login_options);

			FindViewById<Button>(Resource.Id.btn_signin_email).Click += (sender, e) => {
				StartActivity(new Intent(this, typeof(Login)));
			};

			FindViewById<Button>(Resource.Id.btn_register).Click += (sender, e) => {
				StartActivity(new Intent(this, typeof(Register)));
			};
		}

		/// <summary>
		/// Left below the home screen after signing in, it closes when the user comes back to it.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			if (Global.IsUserLoggedIn())
				Finish();
		}
	}
}
