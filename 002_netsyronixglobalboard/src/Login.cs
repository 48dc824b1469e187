/*
 * Email-and-password sign-in screen. OnCreate wires the forgot-password and register links, starts
 * ProcessLogin from the button or the keyboard Go action, and prefills the last email that signed
 * in successfully. ProcessLogin validates the input, shows a progress indicator stamped with the
 * attempt time and awaits the request. OnStart and OnStop track whether the screen is visible, so
 * a result for a stopped screen or a superseded attempt is dropped. OnCustomLoginProcessCompleted
 * turns the result code into navigation, a toast or an update prompt.
 */
using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace net.syronix.globalboard {
    [Activity(Label = "Custom login", Theme = "@style/Theme.AppTheme", Icon = "@drawable/ic_launcher", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class Login : AppCompatActivity {
        /// <summary>
        /// Label that is saved as LastLoginInfo only after a 200 result; ProcessLogin sets it on
        /// each attempt.
        /// </summary>
        private string loginInfo;

        Button btnLogin;
        TextView tvEmail, tvPassword;

        MainApp app;

        /// <summary>
        /// Stamp of the latest attempt, the same value that is written into the indicator's
        /// TimeStamp.
        /// </summary>
        string processTimeStamp;
        /// <summary>
        /// Trimmed email of the latest attempt, stored as LastCustomLoginEmail after a successful
        /// login.
        /// </summary>
        string email;

        /// <summary>
        /// Set by OnStop and cleared by OnCreate and OnStart; a login that completes while this is
        /// true is ignored.
        /// </summary>
        bool isActivityStopped;

        ProgressIndicator prg;

        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            app = this.Application as MainApp;
            app.ActivityLogin = this;

            this.SetContentView(Resource.Layout.form_login);
            this.isActivityStopped = false;

            this.SupportActionBar.SetHomeButtonEnabled(true);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            this.FindViewById<TextView>(Resource.Id.tv_forgot).Click += (end, arg) => {
                this.StartActivity(new Intent(this, typeof(ForgotPassword)));
            };

            this.FindViewById<TextView>(Resource.Id.tv_register).Click += (end, arg) => {
                this.StartActivity(new Intent(this, typeof(Register)));
            };

            this.btnLogin = this.FindViewById<Button>(Resource.Id.btn_login);
            this.tvEmail = this.FindViewById<TextView>(Resource.Id.tv_email);
            this.tvPassword = this.FindViewById<TextView>(Resource.Id.tv_password);

            this.tvPassword.EditorAction += (sender, e) => {
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Go) {
                    this.ProcessLogin();
                }
            };

            this.btnLogin.Click += (end, arg) => {
                this.ProcessLogin();
            };

            string lastUsedEmail = SeldeMex.Global.GetStringPreference("General", "LastCustomLoginEmail", string.Empty);
            if (!string.IsNullOrEmpty(lastUsedEmail)) {
                tvEmail.Text = lastUsedEmail;
            }

        }

        /// <summary>
        /// The action bar's up arrow closes this screen. Every item is reported as handled,
        /// including items that match no case.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item) {
            int id = item.ItemId;

            switch (id) {
                case Android.Resource.Id.Home:
                    this.Finish();
                    break;
            }

            return true;
        }

        protected override void OnStart() {
            base.OnStart();

            this.isActivityStopped = false;
        }

        /// <summary>
        /// Cancelling and nulling prg here makes a pending ProcessLogin skip both its result
        /// handling and its own cancel.
        /// </summary>
        protected override void OnStop() {
            base.OnStop();
            this.isActivityStopped = true;

            if (this.prg != null) {
                try {
                    this.prg.Cancel();
                    this.prg = null;
                } catch (Exception e) { }
            }
        }

        /// <summary>
        /// Callers do not wait on this async void method, so a second tap can start another attempt
        /// while one is running. The new attempt replaces prg, and the older one acts on its result
        /// only if the indicator's stamp still equals its own.
        /// </summary>
        async void ProcessLogin() {
            ((Android.Views.InputMethods.InputMethodManager)this.GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(this.btnLogin.WindowToken, 0);

            // The password is checked before the email, so an empty password is reported even when
            // the email is also invalid. A password made only of spaces trims to empty and is
            // rejected.
            var pass = this.tvPassword.Text.Trim();

            if (string.IsNullOrEmpty(pass)) {
                Toast.MakeText(this, "Invalid password, please re-enter.", ToastLength.Long).Show();
                return;
            }

            this.email = this.tvEmail.Text.Trim();

            if (!SeldeMex.Global.IsEmailValid(this.email)) {
                Toast.MakeText(this, "Invalid email, please re-enter.", ToastLength.Long).Show();
                this.tvEmail.RequestFocus();
                return;
            }

            this.loginInfo = "GlobalBoard (" + email + ")";

            this.prg = new ProgressIndicator(this);
            this.prg.EnableDimScreenWakeLock = true;
            this.prg.Show("Logging in...");
            // The same stamp goes to the field, the indicator and a local variable, so that after
            // the await this attempt can tell whether prg still belongs to it. The stamp only
            // resolves to whole seconds.
            string attemptTimeStamp = this.processTimeStamp = this.prg.TimeStamp = System.DateTime.UtcNow.ToString("yyyyMMddhhmmss");

            SeldeMex.ApiCustomLogin api = new SeldeMex.ApiCustomLogin(MainApp.INST);

            api.loginId = this.email;
            api.password = pass;
            api.av = 22;
            // The notification token and the last signed-in user and group ids are sent along with
            // the credentials.
            api.token = SeldeMex.Global.GetNotificationToken();
            api.lsuid = SeldeMex.Global.GetLastLoggedinUserId();
            api.lsgid = SeldeMex.Global.GetLastLoggedinGroupId();

            await api.ExecuteAsync(this.prg.WebReq, null);

            // Skips the result if the activity has stopped, OnStop cancelled the indicator, or a
            // newer attempt's indicator replaced this attempt's.
            if (!this.isActivityStopped && this.prg != null && attemptTimeStamp == this.prg.TimeStamp) {
                OnCustomLoginProcessCompleted("CustomLogin", api.ResultCode);
            }

            // prg may already be null if OnStop cleared it while the request was running, and a
            // newer attempt's indicator is left to that attempt.
            if (this.prg != null && attemptTimeStamp == this.prg.TimeStamp) {
                try {
                    this.prg.Cancel();
                    this.prg = null;
                } catch (Exception e) { }
            }
        }

        protected override void OnResume() {
            base.OnResume();
            Global.RemoveLogoutNotification(Android.App.Application.Context);
        }

        /// <summary>
        /// Handles a result code for the given identifier. The intent is passed on only to the
        /// default error handler, and the method always returns true.
        /// </summary>
        public bool OnCustomLoginProcessCompleted(string identifier, int code, Intent intent = null) {
            string msg = string.Empty;

            switch (code) {
                case 200:
                    // The preferences are written only when ProcessLogin has set a label, so the
                    // email prefilled next time is the last one that succeeded.
                    if (!string.IsNullOrEmpty(this.loginInfo)) {
                        SeldeMex.Global.SetStringPreference("General", "LastLoginInfo", this.loginInfo);
                        SeldeMex.Global.SetStringPreference("General", "LastCustomLoginEmail", this.email);
                    }

                    Global.ResetSyncUpdateAlarm(Android.App.Application.Context);

                    SeldeMex.DAL dal = new SeldeMex.DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
                    
                    // A stored pending operation under the key "operation" decides where to go
                    // next. ID 0 or an unmatched Type opens HomeTab with ClearTop. Type 2 opens
                    // Confirmation with cmd "ot", and Type 1 opens it with cmd "db", each passing
                    // the board id.
                    SeldeMex.CriticalOp co = dal.GetItem<SeldeMex.CriticalOp>("operation");
                    if (co.ID == 0) {
                        Intent intent3 = new Intent(this, typeof(HomeTab));
                        intent3.AddFlags(ActivityFlags.ClearTop);
                        this.StartActivity(intent3);
                    }
                    else if (co.Type == 2) {
                        Intent intentCO = new Intent(this, typeof(Confirmation));
                        intentCO.PutExtra("cmd", "ot");
                        intentCO.PutExtra("boardId", co.BoardId);
                        this.StartActivity(intentCO);
                    }
                    else if (co.Type == 1) {
                        Intent intentCO = new Intent(this, typeof(Confirmation));
                        intentCO.PutExtra("cmd", "db");
                        intentCO.PutExtra("boardId", co.BoardId);
                        this.StartActivity(intentCO);
                    }
                    else {
                        Intent intent3 = new Intent(this, typeof(HomeTab));
                        intent3.AddFlags(ActivityFlags.ClearTop);
                        this.StartActivity(intent3);
                    }

                    // The stored operation row is deleted only after the next screen has been
                    // started.
                    dal.ExecuteScalerValue<int>("Delete from CriticalOp where Key = ?", "operation");

                    this.app.ActivityLogin = null;
                    this.Finish();

                    break;
                // Codes 273 and 272 show the same toast.
                case 273:
                    msg = "Invalid email and/or password, please try again.";
                    break;
                case 272:
                    msg = "Invalid email and/or password, please try again.";
                    break;
                case 499:
                    msg = "Login canceled.";
                    break;
                // Code 280 shows an update prompt instead of a toast. Update opens the store page,
                // and Not now only dismisses the dialog.
                case 280:
                    SimpleAlertDialog sad = new SimpleAlertDialog(this, this.Resources.GetString(Resource.String.old_app_version_title), this.Resources.GetString(Resource.String.old_app_version_message));
                    sad.SetPositiveButton("Update", (b, c) => {
                        Global.TakeUserToAppPageInPlayStore(this);
                    });
                    sad.SetNegativeButton("Not now", (b, c) => {

                    });
                    sad.Display();
                    break;
                // Any other code goes to the shared handler with the original identifier and
                // intent.
                default:
                    Global.DefaultErrorHandler(this, identifier, code, intent);
                    break;
            }

        

            // msg stays empty for 200, 280 and unmatched codes, so those show no toast from here.
            if (!string.IsNullOrEmpty(msg)) {
                Toast.MakeText(this, msg, ToastLength.Short).Show();
            }

            return true;

        }
    }
}
