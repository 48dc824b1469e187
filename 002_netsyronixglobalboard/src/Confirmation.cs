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
    /// Carries out the critical operation saved before the new login: "db" deletes the board,
    /// "ot" takes the board over with the owner's one-time code. Either way it ends on HomeTab.
    /// </summary>
    [Activity(Label = "Confirmation", Theme = "@style/Theme.AppTheme", Icon = "@drawable/ic_launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Confirmation : AppCompatActivity
    {
        string cmd;
        string boardId;
        string boardDn;
        EditText etOtp;
        OptionalProgressIndicator opi;
        AppServiceBroadcastReceiver bcReceiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.confirmation);

            cmd = Intent.GetStringExtra("cmd");
            boardId = Intent.GetStringExtra("boardId");
            // Falls back to the board id when the board has no display name, so the prompt and the
            // service request always carry a name.
            boardDn = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock).GetItem<Board>(boardId).Dn ?? boardId;
            etOtp = FindViewById<EditText>(Resource.Id.cf_etOtp);
            TextView tvPrompt = FindViewById<TextView>(Resource.Id.cf_tvPrompt);
            if (cmd == "db")
            {
                tvPrompt.Text = "Delete the board " + boardDn + " with all its posts, members and followers?";
                // Deleting needs no code, so the code field is hidden and Confirm never reads it
                // for "db".
                etOtp.Visibility = ViewStates.Gone;
            }
            else
            {
                tvPrompt.Text = "Enter the one-time code the owner of " + boardDn + " gave you to take the board over.";
            }
            FindViewById<Button>(Resource.Id.cf_btnCancel).Click += (s, e) => ShowHome();
            FindViewById<Button>(Resource.Id.cf_btnConfirm).Click += (s, e) => Confirm();
        }

        void Confirm()
        {
            Intent intent = new Intent(this, typeof(AppService));
            intent.PutExtra(StringTable.Get(722), boardId);
            intent.PutExtra(StringTable.Get(786), boardDn);
            if (cmd == "db")
            {
                intent.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(1448));
            }
            else
            {
                // Surrounding spaces are dropped before the check, so a pasted code with spaces
                // still passes.
                string otp = etOtp.Text.Trim();
                if (!SeldeMex.Global.IsOtpValid(otp))
                {
                    Toast.MakeText(this, "Invalid OTP", ToastLength.Short).Show();
                    // Returns before any progress is shown or service started, so the user can
                    // correct the code and confirm again.
                    return;
                }
                intent.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(686));
                intent.PutExtra(StringTable.Get(740), otp);
            }
            opi = new OptionalProgressIndicator(this);
            opi.Show(cmd == "db" ? "Deleting board..." : "Taking over the board...");
            MainApp.INST.InitService(intent);
        }

        void ShowHome()
        {
            Intent intent = new Intent(this, typeof(HomeTab));
            // HomeTab is SingleTop, so with ClearTop a running HomeTab gets this intent in
            // OnNewIntent instead of a new instance; without a "cmd" extra it just shows.
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            // Finishing keeps Back from returning to a confirmation already carried out or
            // cancelled.
            Finish();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Registered in OnStart and removed in OnStop, so a result that arrives while this
            // screen is stopped is not handled here.
            bcReceiver = AppServiceBroadcastReceiver.Register(this, OnServiceResult);
        }

        protected override void OnStop()
        {
            base.OnStop();
            bcReceiver.Unregister();
            bcReceiver = null;
            try
            {
                // Cancel may throw once the window is gone; the exception is swallowed so OnStop
                // always completes.
                opi?.Cancel();
                opi = null;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shows AppService's message; on success the home screen follows, else the user may try
        /// again or cancel.
        /// </summary>
        bool OnServiceResult(string action, int code, Intent intent)
        {
            // Only the result of the command sent here and for this board is handled; true leaves
            // any other result to other listeners.
            if (action != StringTable.Get(cmd == "db" ? 14546 : 15614) || intent.GetStringExtra(SeldeMex.Global.ExtraKey) != boardId)
                return true;
            if (opi != null)
            {
                opi.Cancel();
                opi = null;
            }
            Toast.MakeText(this, intent.GetStringExtra(StringTable.Get(13928)), ToastLength.Long).Show();
            // Only success leaves for HomeTab; on failure the screen stays so the user can retry
            // or cancel.
            if (code == 200)
                ShowHome();
            // False marks the result as shown here.
            return false;
        }
    }
}
