/*
 * Runs a dialog-styled, multi-step screen that links a mobile number by OTP: the user types a
 * ten-digit number, requests an OTP, then submits it. The int field mode selects the step, and
 * UpdateUiControls redraws the controls from it, so each action sets mode first and then calls it.
 * Each server call runs in Task.Run with the screen orientation locked; its result comes back
 * through RunOnUiThread, which releases the lock. The number waiting for an OTP is kept in
 * MainApp.INST.OtpMobile, so reopening the screen resumes at OTP entry until Cancel or a
 * successful submit clears it.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using SeldeMex;
using Android.Views;
using System.Text.RegularExpressions;
using Windows.Data.Json;
using Microsoft.WindowsAzure.MobileServices;

namespace net.syronix.globalboard
{
    [Activity(Label = "LinkMobile", Theme="@style/Theme.CustomDialog")]
    public class LinkMobile : AppCompatActivity
    {
        /// <summary>
        /// Current step; holds one of the ActNames mode constants and is read by UpdateUiControls
        /// and OnStart.
        /// </summary>
        int mode;
        /// <summary>
        /// Set inside each background task just before the request starts and cleared after its
        /// result is handled; OnStop aborts the request only while it is true.
        /// </summary>
        bool IsApiCallInProgress;
        /// <summary>
        /// True between OnStop and OnStart; background tasks check it and discard their result
        /// while it is set.
        /// </summary>
        bool IsActivityStopped;
		/// <summary>
		/// Filled from the linked field of the OTP generation reply and shown as tvWarning in the
		/// OTP step; ResendOtp leaves it unchanged.
		/// </summary>
		bool IsMobileNoAlreadyLinked;

        EditText etMobile;
        EditText etOtp;

        TextView tvResendOtp;
        TextView tvMobileNo;
        TextView tvError;  
        TextView tvWarning;

        Button btnCancel;
        Button btnNext;
        Button btnSubmit;
     
        LinearLayout llOtp;
        LinearLayout llMobile;
		LinearLayout llMobNo;

        LinkMobile llbtn;

        ProgressBar pbOtp;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

			// NotTouchModal lets touches outside this dialog-themed window reach windows behind
			// it, and WatchOutsideTouch still reports them here as Outside events for
			// OnTouchEvent.
			Window.SetFlags (WindowManagerFlags.NotTouchModal, WindowManagerFlags.NotTouchModal);
			Window.SetFlags (WindowManagerFlags.WatchOutsideTouch, WindowManagerFlags.WatchOutsideTouch);
            SetContentView(Resource.Layout.LinkUnlinkMobile);

            etMobile = FindViewById<EditText>(Resource.Id.editTextMobilenum);
            etOtp = FindViewById<EditText>(Resource.Id.editTextOtp);

            tvResendOtp = FindViewById<TextView>(Resource.Id.resendtext);
            btnCancel = FindViewById<Button>(Resource.Id.cancelbtn);
            pbOtp = FindViewById<ProgressBar>(Resource.Id.pbGenOtp);
            btnNext = FindViewById<Button>(Resource.Id.nextbtn);
            btnSubmit = FindViewById<Button>(Resource.Id.submitbtn);
            tvWarning = FindViewById<TextView>(Resource.Id.txtWarning);
            llMobile = FindViewById<LinearLayout>(Resource.Id.llMobile);
            llOtp = FindViewById<LinearLayout>(Resource.Id.llOtp);
			llMobNo = FindViewById<LinearLayout>(Resource.Id.llMobNo);
			tvMobileNo = FindViewById<TextView>(Resource.Id.tvMobileNo);
			tvError = FindViewById<TextView>(Resource.Id.errtext);

            // Next stays disabled until ValidateMobileNumber accepts the typed number.
            btnNext.Enabled = false;

            etMobile.TextChanged += (b, c) =>
            {
                ValidateMobileNumber();
            };

            btnCancel.Click += (b, c) =>
                {
                    // Clearing the pending number makes the next opening of this screen start at
                    // number entry instead of OTP entry.
                    MainApp.INST.OtpMobile = "";
                    Finish();
                };

            btnNext.Click += (b, c) =>
                {
                    GenerateOtp();
                };

            btnSubmit.Click += (b, c) =>
                {
                    SubmitOtp();
                };

            tvResendOtp.Click += (b, c) =>
                {
                    ResendOtp();
                };


            tvError.Text = "";

            mode = ActNames.UserConMgmtMobLinkMode_EnterMobile;

            // A non-empty OtpMobile means an OTP was generated earlier and neither submitted
            // successfully nor cancelled, so the flow resumes at OTP entry with that number filled
            // in.
            if (!string.IsNullOrEmpty(MainApp.INST.OtpMobile))
            {
                mode = ActNames.UserConMgmtMobLinkMode_OtpEntering;
                etMobile.Text = MainApp.INST.OtpMobile;
            }

            UpdateUiControls();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Outside events are consumed, so a tap beside the dialog does nothing and the screen
            // stays open.
            if (e.Action == MotionEventActions.Outside)
            {
                return true;
            }
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Enables Next only for exactly ten digits that differ from the already linked number. For
        /// example "9876543210" enables it, "98765" shows "Wrong number", and an empty field
        /// disables Next without setting any message.
        /// </summary>
        void ValidateMobileNumber()
        {
            if (Regex.IsMatch(etMobile.Text, "^[0-9]{10}$", RegexOptions.IgnoreCase))
            {
				// Blocks re-linking the number MainApp.INST.LinkedMobile already holds; an empty
				// LinkedMobile skips this check.
				if (!string.IsNullOrEmpty(MainApp.INST.LinkedMobile) && etMobile.Text == MainApp.INST.LinkedMobile)
				{
					tvError.Text = "This mobile is already linked.";
					btnNext.Enabled = false;
					return;
				}
                btnNext.Enabled = true;
                tvError.Text = "";
                return;
            }
            btnNext.Enabled = false;
            if (!string.IsNullOrEmpty(etMobile.Text))
            {
                tvError.Text = "Wrong number";
            }
        }

        void GenerateOtp()
        {
			// Cleared before the call so a warning from an earlier reply does not carry over into
			// this attempt.
			IsMobileNoAlreadyLinked = false;
            tvError.Text = "";
            mode = ActNames.UserConMgmtMobLinkMode_GeneratingOtp;
            UpdateUiControls();

            // Locking orientation keeps a rotation from recreating the activity while the request
            // runs; each UI-thread branch below, or OnStart, releases it.
            Global.LockScreenOrientation(this);

            var thisActivity = this;

            Task.Run(async () =>
                {
                    var api = new ApiGenerateMobileLinkOtp(MainApp.INST);

                    api.mobile = etMobile.Text;
                    IsApiCallInProgress = true;
                    await api.ExecuteAsync(MainApp.INST.WebRequestUI);

                    // When the screen has stopped, the result is dropped here; OnStart offers the
                    // step again and releases the orientation lock.
                    if (!IsActivityStopped)
                    {
                        switch (api.ResultCode)
                        {
                            case ResultCodeCode.OK:
								// AsBool returns a nullable value, so a null result leaves the
								// flag false.
								var js = api.Result.Get ("linked");
								bool? j = js.AsBool ();
								IsMobileNoAlreadyLinked = false;
								if (j != null)
								{
									IsMobileNoAlreadyLinked = j.Value;
								}
                                RunOnUiThread(() => 
                                    {
                                        mode = ActNames.UserConMgmtMobLinkMode_OtpEntering;
                                        // Storing the number that was actually sent lets the
                                        // screen resume at OTP entry if it is closed and reopened.
                                        MainApp.INST.OtpMobile = api.mobile;
                                        UpdateUiControls();
                                        Global.ReleaseScreenOrientationLock(thisActivity);
                                    });
                            break;

                            default:
                                RunOnUiThread(() => 
                                    {
                                        // UpdateUiControls runs before the error text is set
                                        // because in this mode it calls ValidateMobileNumber,
                                        // which clears tvError for a valid number.
                                        mode = ActNames.UserConMgmtMobLinkMode_EnterMobile;
                                        UpdateUiControls();
                                        tvError.Text = Global.GetDefaultErrorMessage(api.ResultCode);
                                        Global.ReleaseScreenOrientationLock(thisActivity);
                                    });
                            break;
                        }
                    }
                    IsApiCallInProgress = false;
                });
        }

        /// <summary>
        /// Asks the server to send the OTP again for the displayed number. Both outcomes return to
        /// OTP entry; only a failure adds an error message, and an earlier already-linked warning
        /// stays.
        /// </summary>
        void ResendOtp()
        {
            tvError.Text = "";
            mode = ActNames.UserConMgmtMobLinkMode_GeneratingOtp;
            UpdateUiControls();

            Global.LockScreenOrientation(this);
            var thisActivity = this;

            Task.Run (async () =>
                {
                    var api = new ApiResendMobileLinkOtp(MainApp.INST);

                    api.mobile = etMobile.Text;
                    IsApiCallInProgress = true;
                    await api.ExecuteAsync(MainApp.INST.WebRequestUI);

                    if (!IsActivityStopped)
                    {
                        switch (api.ResultCode)
                        {
                            case ResultCodeCode.OK:
                                RunOnUiThread(() =>
                                {
                                    mode = ActNames.UserConMgmtMobLinkMode_OtpEntering;
                                    UpdateUiControls();
                                    Global.ReleaseScreenOrientationLock(thisActivity);
                                });
                            break;

                            default:
                                RunOnUiThread(() =>
                                {
                                    mode = ActNames.UserConMgmtMobLinkMode_OtpEntering;
                                    UpdateUiControls();
                                    tvError.Text = Global.GetDefaultErrorMessage(api.ResultCode);
                                    Global.ReleaseScreenOrientationLock(thisActivity);
                                });
                            break;
                        }
                    }
                    IsApiCallInProgress = false;
                });
        }

        /// <summary>
        /// Sends only the typed OTP; no mobile number is set on this request. Success clears the
        /// pending number and closes the screen; INVALID_OTP and other failures return to OTP entry
        /// with a message so the user can retry or resend.
        /// </summary>
        void SubmitOtp()
        {
            tvError.Text = "";
            mode = ActNames.UserConMgmtMobLinkMode_Submitting;
            UpdateUiControls();

            Global.LockScreenOrientation(this);
            var thisActivity = this;

            Task.Run(async () =>
                {
                    var api = new ApiLinkUserMobile(MainApp.INST);

                    api.otp = etOtp.Text;
                    IsApiCallInProgress = true;
                    await api.ExecuteAsync(MainApp.INST.WebRequestUI);

                    if (!IsActivityStopped)
                    {
                        switch (api.ResultCode)
                        {
                            case ResultCodeCode.OK:
                                RunOnUiThread(() =>
                                {
                                    MainApp.INST.OtpMobile = "";
                                    Finish();
                                });
                            break;

                            case ResultCodeCode.INVALID_OTP:
                                RunOnUiThread(() =>
                                {
                                    mode = ActNames.UserConMgmtMobLinkMode_OtpEntering;
                                    UpdateUiControls();
                                    tvError.Text = "Invalid OTP";
                                    Global.ReleaseScreenOrientationLock(thisActivity);
                                });
                            break;

                            default:
                                RunOnUiThread(() =>
                                {
                                    mode = ActNames.UserConMgmtMobLinkMode_OtpEntering;
                                    UpdateUiControls();
									tvError.Text = Global.GetDefaultErrorMessage(api.ResultCode);
                                    Global.ReleaseScreenOrientationLock(thisActivity);
                                });
                            break;
                        }
                    }
                    IsApiCallInProgress = false;
                });
        }


        /// <summary>
        /// Shows and hides the controls for the current mode; any other mode value changes nothing.
        /// Each branch sets only the controls it handles, so views it skips keep their last state;
        /// for example Submit stays visible while Submitting because only its Enabled flag changes.
        /// </summary>
        void UpdateUiControls()
        {
            if (mode == ActNames.UserConMgmtMobLinkMode_EnterMobile)
            {
                llOtp.Visibility = ViewStates.Gone;
                tvResendOtp.Visibility = ViewStates.Gone;
                pbOtp.Visibility = ViewStates.Gone;
                btnSubmit.Visibility = ViewStates.Gone;
                btnCancel.Visibility = ViewStates.Visible;
                btnNext.Visibility = ViewStates.Visible;
               	llMobile.Visibility = ViewStates.Visible;
				llMobNo.Visibility = ViewStates.Gone;
                // Re-running validation restores the Next button's enabled state, which
                // GeneratingOtp set to false.
                ValidateMobileNumber();
            }
            else if(mode == ActNames.UserConMgmtMobLinkMode_GeneratingOtp)
            {
				llMobile.Visibility = ViewStates.Gone;
                llOtp.Visibility = ViewStates.Gone;
				llMobNo.Visibility = ViewStates.Gone;
                tvResendOtp.Visibility = ViewStates.Gone;
                pbOtp.Visibility = ViewStates.Visible;
                btnSubmit.Visibility = ViewStates.Gone;
                // Next stays in view but disabled while the progress bar runs, so the request
                // cannot be started twice.
                btnNext.Visibility = ViewStates.Visible;
                btnNext.Enabled = false;
            }
            else if(mode == ActNames.UserConMgmtMobLinkMode_OtpEntering)
            {
                // The number being confirmed is taken from the entry field, which OnCreate fills
                // from OtpMobile when resuming.
                tvMobileNo.Text = etMobile.Text;
                llMobile.Visibility = ViewStates.Gone;
				llMobNo.Visibility = ViewStates.Visible;
                btnNext.Visibility = ViewStates.Gone;
                pbOtp.Visibility = ViewStates.Gone;
                llOtp.Visibility = ViewStates.Visible;

				if (IsMobileNoAlreadyLinked)
				{
					tvWarning.Visibility = ViewStates.Visible;
				}
				else
				{
					tvWarning.Visibility = ViewStates.Gone;
				}

                tvResendOtp.Visibility = ViewStates.Visible;
                btnSubmit.Visibility = ViewStates.Visible;
                btnSubmit.Enabled = true;
            }
            else if(mode == ActNames.UserConMgmtMobLinkMode_Submitting)
            {
				llMobile.Visibility = ViewStates.Gone;
				llMobNo.Visibility = ViewStates.Visible;
				btnNext.Visibility = ViewStates.Gone;
                llOtp.Visibility = ViewStates.Gone;
                tvResendOtp.Visibility = ViewStates.Gone;
                pbOtp.Visibility = ViewStates.Visible;
                btnSubmit.Enabled = false;
            }

        }

        protected override void OnStart()
        {
            base.OnStart();
            // Cleared first so results from later background tasks are applied again.
            IsActivityStopped = false;
            // A request whose result was dropped while stopped leaves its waiting mode; the step
            // before it is shown again.
            if (mode == ActNames.UserConMgmtMobLinkMode_GeneratingOtp || mode == ActNames.UserConMgmtMobLinkMode_Submitting)
            {
                // OtpMobile decides the step to go back to: empty returns to number entry,
                // otherwise to the OTP step.
                mode = string.IsNullOrEmpty(MainApp.INST.OtpMobile) ? ActNames.UserConMgmtMobLinkMode_EnterMobile : ActNames.UserConMgmtMobLinkMode_OtpEntering;
                UpdateUiControls();
                Global.ReleaseScreenOrientationLock(this);
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Set before the abort so the pending task discards whatever result the aborted
            // request produces.
            IsActivityStopped = true;
            if(IsApiCallInProgress)
            {
                // The request held by MainApp.INST.WebRequestUI is aborted off the UI thread, and
                // any exception from Abort is ignored.
                Task.Run(() =>
                    {
                        try
                        {
                            MainApp.INST.WebRequestUI.WebReq.Abort();
                        }
                        catch(Exception)
                        {}
                    });
            }
        }
    }
}
