using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace net.syronix.globalboard {
    /// <summary>
    /// Asks AppService to have a new password mailed to an account's email.
    /// </summary>
    [Activity(Label = "Forgot password", Theme = "@style/Theme.AppTheme", Icon = "@drawable/ic_launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ForgotPassword : AppCompatActivity {
        Button btnSend;
        TextView tvEmail;

        ProgressIndicator prg;
        AppServiceBroadcastReceiver bcReceiver;

        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            this.SetContentView(Resource.Layout.form_forgot_password);

            this.SupportActionBar.SetHomeButtonEnabled(true);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            this.btnSend = this.FindViewById<Button>(Resource.Id.btn_send);
            this.tvEmail = this.FindViewById<TextView>(Resource.Id.tv_email);

            // Pressing Go on the keyboard sends just as the button does.
            this.tvEmail.EditorAction += (sender, e) => {
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Go) {
                    this.SendPassword();
                }
            };

            this.btnSend.Click += (end, arg) => {
                this.SendPassword();
            };
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            if (item.ItemId == Android.Resource.Id.Home) {
                this.Finish();
            }
            // Every item is reported as handled, so no other menu handling follows.
            return true;
        }

        protected override void OnStart() {
            base.OnStart();

            bcReceiver = AppServiceBroadcastReceiver.Register(this, OnSendPasswordCompleted);
        }

        protected override void OnStop() {
            base.OnStop();

            bcReceiver.Unregister();
            bcReceiver = null;

            // The progress is closed on stop; a result that comes later reaches no receiver of
            // this screen.
            CloseProgress();
        }

        /// <summary>
        /// Safe to call twice: the field is cleared after the first call, and an exception from
        /// Cancel is swallowed.
        /// </summary>
        void CloseProgress() {
            if (this.prg != null) {
                try {
                    this.prg.Cancel();
                } catch (Exception) { }
                this.prg = null;
            }
        }

        /// <summary>
        /// Hides the keyboard first, then validates; an invalid email stops before any progress or
        /// service call.
        /// </summary>
        void SendPassword() {
            ((Android.Views.InputMethods.InputMethodManager)this.GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(this.btnSend.WindowToken, 0);

            // Surrounding spaces are removed before validation and before sending.
            string email = this.tvEmail.Text.Trim();
            if (!SeldeMex.Global.IsEmailValid(email)) {
                Toast.MakeText(this, "Invalid email, please re-enter.", ToastLength.Long).Show();
                return;
            }

            // Shown only once the email is valid; closed by OnSendPasswordCompleted or OnStop.
            this.prg = new ProgressIndicator(this);
            this.prg.Show("Sending password...");

            Intent intent = new Intent(this, typeof(SeldeMex.AppService));
            // The same command string is matched in OnSendPasswordCompleted to pick out this
            // result.
            intent.PutExtra(SeldeMex.StarterService.ServiceCmdKey, SeldeMex.StringTable.Get(3774));
            intent.PutExtra(SeldeMex.StringTable.Get(1208), email);
            MainApp.INST.InitService(intent);
        }

        /// <summary>
        /// Handles AppService's send-password result; other results are left to other listeners.
        /// </summary>
        bool OnSendPasswordCompleted(string identifier, int code, Intent intent = null) {
            // True leaves results of other commands to other listeners.
            if (identifier != SeldeMex.StringTable.Get(3774)) {
                return true;
            }

            CloseProgress();

            switch (code) {
                case 200:
                    Toast.MakeText(this, "A new password has been mailed to you.", ToastLength.Long).Show();
                    // Only success closes the screen; on 273 the user stays to enter another
                    // email.
                    this.Finish();
                    break;
                case 273:
                    Toast.MakeText(this, "No account uses this email.", ToastLength.Long).Show();
                    break;
                default:
                    // Any other code goes to the shared error handling.
                    Global.DefaultErrorHandler(this, identifier, code, intent);
                    break;
            }

            // False marks the result as shown here.
            return false;
        }
    }
}
