using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;

namespace net.syronix.globalboard {
    /// <summary>
    /// Confirms the account of a not verified user with the mailed code. AppService's register
    /// command finishes the registration, the code standing as its password, and opens the
    /// session; a new code can be asked for.
    /// </summary>
    [Activity(Label = "Verification", Theme = "@style/Theme.AppTheme", Icon = "@drawable/ic_launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Verification : AppCompatActivity {
        Button btnVerify;
        TextView tvCode;

        ProgressIndicator prg;
        AppServiceBroadcastReceiver bcReceiver;

        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            this.SetContentView(Resource.Layout.form_verification);

            this.FindViewById<TextView>(Resource.Id.tv_email).Text = MainApp.INST.LoggedInUserId;

            this.btnVerify = this.FindViewById<Button>(Resource.Id.btn_verify);
            this.tvCode = this.FindViewById<TextView>(Resource.Id.tv_code);

            this.tvCode.EditorAction += (sender, e) => {
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Go) {
                    this.Verify();
                }
            };

            this.btnVerify.Click += (end, arg) => {
                this.Verify();
            };

            this.FindViewById<TextView>(Resource.Id.tv_resend).Click += (end, arg) => {
                this.ResendCode();
            };
        }

        protected override void OnStart() {
            base.OnStart();

            bcReceiver = AppServiceBroadcastReceiver.Register(this, OnRegisterCompleted);
        }

        protected override void OnStop() {
            base.OnStop();

            bcReceiver.Unregister();
            bcReceiver = null;

            CloseProgress();
        }

        void CloseProgress() {
            if (this.prg != null) {
                try {
                    this.prg.Cancel();
                } catch (Exception) { }
                this.prg = null;
            }
        }

        void Verify() {
            ((Android.Views.InputMethods.InputMethodManager)this.GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(this.btnVerify.WindowToken, 0);

            string code = this.tvCode.Text.Trim();
            if (!SeldeMex.Global.IsOtpValid(code)) {
                Toast.MakeText(this, "Invalid verification code, please re-enter.", ToastLength.Long).Show();
                return;
            }

            this.prg = new ProgressIndicator(this);
            this.prg.Show("Verifying...");

            Intent intent = new Intent(this, typeof(SeldeMex.AppService));
            intent.PutExtra(SeldeMex.StarterService.ServiceCmdKey, SeldeMex.StringTable.Get(3378));
            intent.PutExtra(SeldeMex.StringTable.Get(1208), MainApp.INST.LoggedInUserId);
            intent.PutExtra(SeldeMex.StringTable.Get(632), code);
            MainApp.INST.InitService(intent);
        }

        /// <summary>
        /// Handles AppService's register result; other results are left to other listeners.
        /// </summary>
        bool OnRegisterCompleted(string identifier, int code, Intent intent = null) {
            if (identifier != SeldeMex.StringTable.Get(3378)) {
                return true;
            }

            CloseProgress();

            switch (code) {
                case 200:
                    Global.ResetSyncUpdateAlarm(Android.App.Application.Context);

                    Intent home = new Intent(this, typeof(HomeTab));
                    home.AddFlags(ActivityFlags.ClearTop);
                    this.StartActivity(home);
                    this.Finish();
                    break;
                case 273:
                    Toast.MakeText(this, "Wrong verification code, please try again.", ToastLength.Long).Show();
                    break;
                default:
                    Global.DefaultErrorHandler(this, identifier, code, intent);
                    break;
            }

            return false;
        }

        async void ResendCode() {
            this.prg = new ProgressIndicator(this);
            this.prg.Show("Sending code...");

            SeldeMex.ApiResendVerificationCode api = new SeldeMex.ApiResendVerificationCode(MainApp.INST);
            api.loginId = MainApp.INST.LoggedInUserId;

            await api.ExecuteAsync(this.prg.WebReq, null);

            // OnStop has already closed the indicator when the screen went away meanwhile.
            if (this.prg != null) {
                CloseProgress();
                if (api.ResultCode == 200) {
                    Toast.MakeText(this, "A new verification code has been mailed.", ToastLength.Long).Show();
                } else {
                    Global.DefaultErrorHandler(this, "ResendVerificationCode", api.ResultCode, null);
                }
            }
        }
    }
}
