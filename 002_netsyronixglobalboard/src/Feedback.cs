using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

namespace net.syronix.globalboard
{
    /// <summary>
    /// Asks a user who has used the app for a while to rate it in the store; once the rating is
    /// started on this device the home screen stops offering it.
    /// </summary>
    [Activity(Label = "Feedback", Theme = "@style/Theme.CustomDialog", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Feedback : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.feedback);

            FindViewById<Button>(Resource.Id.btnRateApp).Click += (sender, e) =>
            {
                MainApp.INST.IsRateAppInitiatedOnThisDevice = true;
                Global.TakeUserToAppPageInPlayStore(this);
                Finish();
            };
            FindViewById<Button>(Resource.Id.btnNotNow).Click += (sender, e) => Finish();
        }
    }
}
