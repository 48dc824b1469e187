using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using SeldeMex;

namespace net.syronix.globalboard
{
    /// <summary>
    /// The user's posting right on one board: get it with the owner's one-time code and the name
    /// to post under, or give it up. Opened from OwnerPreferences and from the notifications of
    /// both results.
    /// </summary>
    [Activity(Label = "Posting right", Theme = "@style/Theme.AppTheme", Icon = "@drawable/ic_launcher", ParentActivity = typeof(HomeTab), ScreenOrientation = ScreenOrientation.Portrait)]
    public class PostingRightName : AppCompatActivity
    {
        string boardId;
        string boardDn;
        EditText etOtp;
        EditText etName;
        OptionalProgressIndicator opi;
        AppServiceBroadcastReceiver bcReceiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.posting_right_name);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            boardId = Intent.GetStringExtra("boardId");
            boardDn = Intent.GetStringExtra("boardDn");
            FindViewById<TextView>(Resource.Id.prn_tvBoardName).Text = boardDn;
            etOtp = FindViewById<EditText>(Resource.Id.prn_etOtp);
            etName = FindViewById<EditText>(Resource.Id.prn_etName);
            FindViewById<Button>(Resource.Id.prn_btnAcquire).Click += (s, e) => Acquire();
            FindViewById<Button>(Resource.Id.prn_btnGiveUp).Click += (s, e) =>
            {
                Intent intent = new Intent(this, typeof(AppService));
                intent.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(2968));
                intent.PutExtra(StringTable.Get(722), boardId);
                intent.PutExtra(StringTable.Get(15792), boardDn);
                Send(intent, "Giving up the posting right...");
            };
        }

        void Acquire()
        {
            string otp = etOtp.Text.Trim();
            string name = etName.Text.Trim();
            if (!SeldeMex.Global.IsOtpValid(otp))
            {
                Toast.MakeText(this, "Invalid OTP", ToastLength.Short).Show();
                return;
            }
            if (!SeldeMex.Global.IsUserNameValid(name))
            {
                Toast.MakeText(this, "The name must have 3 to 20 letters, digits or _ and start with a letter.", ToastLength.Long).Show();
                return;
            }
            Intent intent = new Intent(this, typeof(AppService));
            intent.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(876));
            intent.PutExtra(StringTable.Get(722), boardId);
            intent.PutExtra(StringTable.Get(786), boardDn);
            intent.PutExtra(StringTable.Get(740), otp);
            intent.PutExtra(StringTable.Get(750), name);
            Send(intent, "Getting the posting right...");
        }

        void Send(Intent intent, string progress)
        {
            opi = new OptionalProgressIndicator(this);
            opi.Show(progress);
            MainApp.INST.InitService(intent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            bcReceiver = AppServiceBroadcastReceiver.Register(this, OnServiceResult);
        }

        protected override void OnStop()
        {
            base.OnStop();
            bcReceiver.Unregister();
            bcReceiver = null;
            try
            {
                opi?.Cancel();
                opi = null;
            }
            catch (Exception) { }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            return true;
        }

        /// <summary>
        /// Shows AppService's message; the screen closes once the right is got or given up (the
        /// service counts 273 and 274 of a give-up as done).
        /// </summary>
        bool OnServiceResult(string action, int code, Intent intent)
        {
            bool acquired = action == StringTable.Get(15096);
            if ((!acquired && action != StringTable.Get(2968)) || intent.GetStringExtra(SeldeMex.Global.ExtraKey) != boardId)
                return true;
            if (opi != null)
            {
                opi.Cancel();
                opi = null;
            }
            Toast.MakeText(this, intent.GetStringExtra(StringTable.Get(13928)), ToastLength.Long).Show();
            if (code == 200 || (!acquired && (code == 273 || code == 274)))
                Finish();
            return false;
        }
    }
}
