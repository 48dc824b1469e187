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
    /// Starts a registration; the account is held as not verified until Verification confirms the
    /// mailed code.
    /// </summary>
    [Activity(Label = "Register", Theme = "@style/Theme.AppTheme", Icon = "@drawable/ic_launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Register : AppCompatActivity {
        Button btnRegister;
        TextView tvEmail, tvPassword;

        ProgressIndicator prg;

        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            this.SetContentView(Resource.Layout.form_register);

            this.SupportActionBar.SetHomeButtonEnabled(true);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            this.btnRegister = this.FindViewById<Button>(Resource.Id.btn_register);
            this.tvEmail = this.FindViewById<TextView>(Resource.Id.tv_email);
            this.tvPassword = this.FindViewById<TextView>(Resource.Id.tv_password);

            this.tvPassword.EditorAction += (sender, e) => {
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Go) {
                    this.ProcessRegistration();
                }
            };

            this.btnRegister.Click += (end, arg) => {
                this.ProcessRegistration();
            };
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            if (item.ItemId == Android.Resource.Id.Home) {
                this.Finish();
            }
            return true;
        }

        protected override void OnStop() {
            base.OnStop();

            if (this.prg != null) {
                try {
                    this.prg.Cancel();
                    this.prg = null;
                } catch (Exception) { }
            }
        }

        async void ProcessRegistration() {
            ((Android.Views.InputMethods.InputMethodManager)this.GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(this.btnRegister.WindowToken, 0);

            string email = this.tvEmail.Text.Trim();
            if (!SeldeMex.Global.IsEmailValid(email)) {
                Toast.MakeText(this, "Invalid email, please re-enter.", ToastLength.Long).Show();
                this.tvEmail.RequestFocus();
                return;
            }

            string pass = this.tvPassword.Text.Trim();
            if (!SeldeMex.Global.IsPasswordValid(pass)) {
                Toast.MakeText(this, "Invalid password, please re-enter.", ToastLength.Long).Show();
                this.tvPassword.RequestFocus();
                return;
            }

            this.prg = new ProgressIndicator(this);
            this.prg.Show("Registering...");

            SeldeMex.ApiInitRegistration api = new SeldeMex.ApiInitRegistration(MainApp.INST);
            api.loginId = email;
            api.password = pass;
            api.av = 22;
            api.token = SeldeMex.Global.GetNotificationToken();

            await api.ExecuteAsync(this.prg.WebReq, null);

            // OnStop has already closed the indicator when the screen went away meanwhile; the
            // result is then dropped.
            if (this.prg != null) {
                try {
                    this.prg.Cancel();
                } catch (Exception) { }
                this.prg = null;
                OnInitRegistrationCompleted(api.ResultCode, email, pass);
            }
        }

        void OnInitRegistrationCompleted(int code, string email, string pass) {
            switch (code) {
                case 200:
                    MainApp.INST.InitNonVerifiedSession(email, pass);

                    Intent intent = new Intent(this, typeof(Verification));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    this.StartActivity(intent);
                    this.Finish();
                    break;
                case 274:
                    Toast.MakeText(this, "This email is already registered.", ToastLength.Long).Show();
                    break;
                case 499:
                    Toast.MakeText(this, "Registration canceled.", ToastLength.Short).Show();
                    break;
                default:
                    Global.DefaultErrorHandler(this, "InitRegistration", code, null);
                    break;
            }
        }
    }
}
