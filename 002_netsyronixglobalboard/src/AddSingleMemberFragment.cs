/*
 * Adds one member to the current board from an email and an optional name; both the Add button and
 * the Go action on the name field run AddMember. AddMember validates the input, shows a progress
 * indicator, calls the single-add API and, on success, appends the member to the locally cached
 * list when that list belongs to this board. The result code is kept in SingleApiResult and saved
 * with the instance state, so OnResume can replay the outcome after recreation until it is
 * cleared. When the fragment was stopped or the indicator was replaced, a successful add is
 * broadcast instead of shown.
 */
using System;
using System.Text;
using Windows.Data.Json;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using SeldeMex;
using Microsoft.WindowsAzure.MobileServices;

namespace net.syronix.globalboard
{
    /// <summary>
    /// Hosted by the AddMemebers activity, which it registers with in OnAttach; every cast of
    /// Activity assumes that host type.
    /// </summary>
    public class AddSingleMemberFragment : Android.Support.V4.App.Fragment
    {
        View view;
        EditText etEmail = null, etName = null;
        /// <summary>
        /// Result code still to be shown, or -1 when nothing is pending.
        /// </summary>
        int SingleApiResult;
        OptionalProgressIndicator Opi;
        SimpleAlertDialog Sad = null;
        /// <summary>
        /// Values of the request in flight; email and name also become the cached member entry.
        /// </summary>
        string email, name, boardId;

        public bool IsActivityStopped = false;
        /// <summary>
        /// Compared with the indicator's stamp after the await to tell whether the result still
        /// belongs to this request.
        /// </summary>
        string ProcessTimeStamp = null;


        public AddSingleMemberFragment()
        {
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            view = inflater.Inflate(Resource.Layout.add_single_member, container, false);
            IsActivityStopped = false;

            // A restored state carries a finished result so OnResume can replay it; a fresh start
            // uses -1.
            if (savedInstanceState != null)
            {
                SingleApiResult = savedInstanceState.GetInt("SingleApiResult");
            }
            else
            {
                SingleApiResult = -1;
            }

            etEmail = view.FindViewById<EditText>(Resource.Id.asm_etEmail);
            etName = view.FindViewById<EditText>(Resource.Id.asm_etName);

            // The Go key on the name field submits the same way as the Add button.
            etName.EditorAction += (sender, e) =>
            {
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Go)
                {
					AddMember();
                }
            };

            Button btnBack = view.FindViewById<Button>(Resource.Id.abm_btnBack);
            btnBack.Click += (b, c) => 
            {
                (Activity as AddMemebers).CloseActivity();
            };

            Button btnAdd = view.FindViewById<Button>(Resource.Id.asm_btnAdd);
            btnAdd.Click += (b, c) =>
            {
                AddMember();
            };

            return view;
        }

        /// <summary>
        /// Checks the input, calls the add-member API, patches the locally cached member list on
        /// success, then either shows the result or broadcasts it if the screen moved on meanwhile.
        /// An exception closes a progress indicator still up and is reported with a toast.
        /// </summary>
        async void AddMember()
        {
            try
            {
                InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(etName.WindowToken, 0);

                // Lowercased, as the bulk screen does, so the stored "e" value has the same form.
                email = etEmail.Text.Trim().ToLower();
                if (!Global.IsEmailValid(email))
                {
                    Toast.MakeText(Activity, "Invalid email, please re-enter.", ToastLength.Long).Show();
                    etEmail.RequestFocus();
                    return;
                }

                name = etName.Text.Trim();
                // The name is optional; it is validated only when something was typed.
                if (!string.IsNullOrEmpty(name) && !Global.IsUserNameValid(name))
                {
                    Toast.MakeText(Activity, Resources.GetString(Resource.String.invalid_user_name), ToastLength.Long).Show();
                    etName.RequestFocus();
                    return;
                }

                // Passing OnProgressIndicatorKilled means the activity is closed if the indicator
                // reports being killed.
                Opi = new OptionalProgressIndicator(Activity, this.OnProgressIndicatorKilled);
                Opi.Show("Adding...");
                ProcessTimeStamp = Opi.TimeStamp = DateTime.UtcNow.ToString("yyyyMMddhhmmss");

                ApiAddBoardMember api = new ApiAddBoardMember(MainApp.INST);
                boardId = (Activity as AddMemebers).GetBoardId();
                api.boardId = boardId;
                api.email = email;
                api.name = name;
                await api.ExecuteAsync();

                if (api.ResultCode == (int)GbResultCode.Ok)
                {
                    DAL dal = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
                    BoardMembers bm = dal.GetItem<BoardMembers>((int)LocalDBEntityId.MasterBoardMembersTable);

                    // Unlike the bulk path, the entry is appended without checking for an existing
                    // one with the same email.
                    if (bm.ID != 0 && bm.Key == boardId)
                    {
                        JsonArray ja = JsonValue.Parse(bm.Members).AsArray();
                        JsonObject jo = new JsonObject();
                        jo.Add("e", JsonValue.CreateStringValue(email));
                        jo.Add("n", JsonValue.CreateStringValue(name));
                        jo.Add("f", JsonValue.CreateBooleanValue(false));
                        ja.Add(jo);

                        bm.Members = ja.Stringify();
                        dal.SaveItem<BoardMembers>(bm);
                    }
                }


                // The result is shown only when the fragment has not been stopped and the stamps
                // still match; if OnStop has cleared Opi, reading its stamp throws and the catch
                // block ends quietly.
                if (!IsActivityStopped && ProcessTimeStamp == Opi.TimeStamp)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        // Set on the UI thread before showing, so a state save while the dialog is
                        // up keeps it.
                        SingleApiResult = api.ResultCode;
                        // Counted once here, not each time the result is shown again.
                        if (api.ResultCode == (int)GbResultCode.Ok)
                            (Activity as AddMemebers).MemberAddCount++;
                        ProcessApiResult(api.ResultCode);
                    });
                }
                else
                {
                    //This case might occure when activity is recreated in between. So in case user added, send broadcast
                    if (api.ResultCode == (int)GbResultCode.Ok)
                    {
                        Intent intent = new Intent("BoardMemberAdded");
                        intent.PutExtra("code", api.ResultCode);
                        intent.PutExtra("key", boardId);
                        Android.Support.V4.Content.LocalBroadcastManager.GetInstance(Android.App.Application.Context).SendBroadcastSync(intent);
                    }
                }

                Opi.Cancel();
                Opi = null;
            }
            catch (Exception)
            {
                // A failure while the indicator is still up closes it and tells the user.
                if (Opi != null)
                {
                    Opi.Cancel();
                    Opi = null;
                    Toast.MakeText(Activity, Global.GetDefaultErrorMessage(0), ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Registers this instance as the host's FragSingle reference.
        /// </summary>
        public override void OnAttach(Android.App.Activity activity)
        {
            base.OnAttach(activity);
            (Activity as AddMemebers).FragSingle = this;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt("SingleApiResult", SingleApiResult);
        }

        /// <summary>
        /// Closes the indicator and the result dialog; this screen holds no wake lock.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();
            DismissDialogsIfExist();
        }

        /// <summary>
        /// A pending result is replayed on every resume; with nothing pending, both fields are
        /// cleared.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (SingleApiResult != -1)
            {
                ProcessApiResult(SingleApiResult);
            }
            else
            {
                this.etEmail.Text = string.Empty;
                this.etName.Text = string.Empty;
            }
        }

        public void DismissDialogsIfExist()
        {
            if (Opi != null)
            {
                Opi.Cancel();
                Opi = null;
            }
            if (Sad != null)
            {
                Sad.Dismiss();
                Sad = null;
            }
        }

        void OnProgressIndicatorKilled()
        {
            (Activity as AddMemebers).CloseActivity();
        }

        void OnDialogDismissed()
        {
            (Activity as AddMemebers).CloseActivity();
        }

        /// <summary>
        /// Ok and UserAlreadyRegistered open a dialog that stays pending until Add new is pressed;
        /// the remaining cases toast once and clear the result.
        /// </summary>
        void ProcessApiResult(int code)
        {
            switch (code)
            {
                case (int)GbResultCode.Ok:
                    Sad = new SimpleAlertDialog(Activity, string.Empty, "User added successfully.", this.OnDialogDismissed);
                    Sad.SetPositiveButton("Ok", (b, c) =>
                    {
                        (Activity as AddMemebers).CloseActivity();
                    });
                    Sad.SetNegativeButton("Add new", (b, c) =>
                    {
                        this.etEmail.Text = string.Empty;
                        this.etName.Text = string.Empty;
                        this.etEmail.RequestFocus();
                        SingleApiResult = -1;
                    });
                    Sad.Display(true);
                    break;

                case (int)GbResultCode.UserAlreadyRegistered:
                    Sad = new SimpleAlertDialog(Activity, string.Empty, "User already exist.", this.OnDialogDismissed);
                    Sad.SetPositiveButton("Ok", (b, c) =>
                    {
                        (Activity as AddMemebers).CloseActivity();
                    });
                    Sad.SetNegativeButton("Add new", (b, c) =>
                    {
                        this.etEmail.Text = string.Empty;
                        this.etName.Text = string.Empty;
                        this.etEmail.RequestFocus();
                        SingleApiResult = -1;
                    });
                    Sad.Display(true);
                    break;

                // Loss of the board or of authorship hands the board id to
                // Global.CrossCheckBoardMembership, then toasts; the result is not kept for
                // replay.
                case (int)GbResultCode.BoardDoesNotExist:
                    Global.CrossCheckBoardMembership(Activity, (Activity as AddMemebers).GetBoardId(), MainApp.INST);
                    Toast.MakeText(Activity, "The board no longer seem to exist.", ToastLength.Short).Show();
                    SingleApiResult = -1;
                    break;

                case (int)GbResultCode.UserNotAuthor:
                    Global.CrossCheckBoardMembership(Activity, (Activity as AddMemebers).GetBoardId(), MainApp.INST);
                    Toast.MakeText(Activity, "You are no longer author of this board.", ToastLength.Short).Show();
                    SingleApiResult = -1;
                    break;

                default:
                    Toast.MakeText(Activity, Global.GetDefaultErrorMessage(code), ToastLength.Short).Show();
                    SingleApiResult = -1;
                    break;
            }
        }
    }
}
