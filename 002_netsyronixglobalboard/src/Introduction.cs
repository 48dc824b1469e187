/*
 * First-run screen that registers itself on the application object. Its confirm button turns the
 * introduction off and then opens the login choices. Tapping the legal text opens an external web
 * page.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Net;
using System;
using System.Security;

using net.syronix.globalboard;
using SeldeMex;

namespace net.syronix.globalboard
{
	[Activity (Label = "Introduction", Theme="@style/Theme.NoActionBar", ScreenOrientation=ScreenOrientation.Portrait)]			
	public class Introduction : Activity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			(this.Application as MainApp).ActivityIntroduction = this;

			SetContentView (Resource.Layout.introduction); 

			// The activity is not finished here, so it stays on the back stack beneath the login
			// choices.
			FindViewById<Button> (Resource.Id.btn_got_it).Click += (end, arg) => {
				Global.DisableIntroductionScreen ();				
				this.StartActivity (new Intent (this, typeof(LoginOptions)));
			};


			FindViewById<TextView> (Resource.Id.tv_legal_info).Click += (end, arg) => {
				Intent intent = new Intent (Intent.ActionView, 
					                Android.Net.Uri.Parse ("http://vendor.example/products/global-board/legal-information/"));
				this.StartActivity (intent);
			};
		}	
	}
}
