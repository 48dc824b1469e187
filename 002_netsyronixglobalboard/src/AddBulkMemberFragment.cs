/*
 * Lets a board author paste a comma-separated list of emails, sort it into valid, invalid and
 * duplicate addresses, and send the unique valid ones in one bulk add request. The Add click
 * builds a JSON array and either calls AddMembers at once or first shows a confirmation dialog
 * listing the rejected addresses. AddMembers runs the request under a progress indicator and a
 * screen-dim wake lock, and merges the added addresses into the locally cached member list when
 * that list belongs to this board. It records the outcome in BulkApiResult, AddedMembersCount and
 * RejectedMembers, which are saved with the instance state so OnResume can show the summary again
 * after recreation. ProcessApiResult turns the code into a dialog or toast, and sets BulkApiResult
 * back to -1 for every outcome except success, where only the Add more button clears it.
 */
using System;
using System.Text;
using Windows.Data.Json;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using SeldeMex;
using Microsoft.WindowsAzure.MobileServices;

namespace net.syronix.globalboard
{
    /// <summary>
    /// Hosted by the AddMemebers activity, which it registers with in OnAttach and calls back to
    /// close the screen or to read the board id; every cast of Activity assumes that host type.
    /// </summary>
    public class AddBulkMemberFragment : Android.Support.V4.App.Fragment
    {
        View view;
        EditText etvEmails = null;
        /// <summary>
        /// BulkApiResult holds the last result code still to be shown, or -1 when nothing is
        /// pending; AddedMembersCount is the length of the server's added list for the last
        /// successful request.
        /// </summary>
        int BulkApiResult, AddedMembersCount;
        /// <summary>
        /// RejectedMembers is the comma-joined rejected list shown in the success dialog; boardId
        /// is the board the running request targets, used for the local cache check and the
        /// broadcast.
        /// </summary>
        string RejectedMembers, boardId;

        /// <summary>
        /// Set while a request is in flight; OnStop and the catch block both test it for null
        /// before cancelling.
        /// </summary>
        OptionalProgressIndicator Opi;
        /// <summary>
        /// The result dialog, dismissed in OnStop; a recreated fragment rebuilds it from
        /// BulkApiResult in OnResume.
        /// </summary>
        SimpleAlertDialog Sad = null;

        /// <summary>
        /// Checked once the request finishes; while true, the outcome is broadcast instead of shown
        /// in this fragment.
        /// </summary>
        public bool IsActivityStopped = false;
        /// <summary>
        /// Stamp of the request this instance started, compared with the indicator's stamp after
        /// the await to tell whether the result still belongs to this screen.
        /// </summary>
        string ProcessTimeStamp = null;

        /// <summary>
        /// Held for the length of the request so the screen stays on while dimmed; it is released
        /// after the request or in OnStop.
        /// </summary>
        PowerManager.WakeLock wakeLock;


        public AddBulkMemberFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            view = inflater.Inflate(Resource.Layout.add_bulk_members, container, false);
            IsActivityStopped = false;

            // A restored state carries the result of a request that finished before recreation, so
            // OnResume can replay its summary; a fresh start uses -1 for nothing pending.
            if (savedInstanceState != null)
            {
                BulkApiResult = savedInstanceState.GetInt("BulkApiResult");
                AddedMembersCount = savedInstanceState.GetInt("AddedMembersCount");
                RejectedMembers = savedInstanceState.GetString("RejectedMembers");
            }
            else
            {
                BulkApiResult = -1;
            }

            etvEmails = view.FindViewById<EditText>(Resource.Id.abm_etvEmails);

            Button btnBack = view.FindViewById<Button>(Resource.Id.abm_btnBack);
            btnBack.Click += (b, c) => 
            {
                (Activity as AddMemebers).CloseActivity();
            };

            Button btnAdd = view.FindViewById<Button>(Resource.Id.abm_btnAdd);
            btnAdd.Click += (b, c) =>
            {
                // The keyboard is hidden first so the toasts and dialogs below are not covered.
                InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(etvEmails.WindowToken, 0);

                string s = etvEmails.Text.Trim();
                if (string.IsNullOrEmpty(s))
                {
                    Toast.MakeText(Activity, "Please paste/type coma separated email list.", ToastLength.Long).Show();
                    etvEmails.RequestFocus();
                    return;
                }

                string[] emails = s.Split(',');
                int count = emails.Length;
                if (count > 100)
                {
                    Toast.MakeText(Activity, "Maximum 100 emails can be added at a time.", ToastLength.Long).Show();
                    etvEmails.RequestFocus();
                    return;
                }

                // valid is an apostrophe-terminated run of accepted addresses used only for
                // duplicate lookups; invalid and duplicate are comma-joined for the message.
                string invalid = string.Empty, duplicate = string.Empty, valid = string.Empty;
                JsonArray ja = new JsonArray();

                for (int i = 0; i < count; i++)
                {
                    string email = emails[i].Trim().ToLower();
                    if(!string.IsNullOrEmpty(email))
                    {
                        if (Global.IsEmailValid(email))
                        {
                            if (("'" + valid).IndexOf("'" + email + "'", StringComparison.Ordinal) > -1)
                            {
                                if (string.IsNullOrEmpty(duplicate)) duplicate = email;
                                else duplicate = duplicate + ", " + email;
                            }
                            else
                            {
                                // Only the first occurrence of each address reaches the array sent
                                // to the server.
                                ja.Add(JsonValue.CreateStringValue(email));
                                valid = valid + email + "'";
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(invalid)) invalid = email;
                            else invalid = invalid + ", " + email;
                        }
                    }
                }


                // An empty valid means every non-blank piece was invalid, or the input held only
                // commas and spaces.
                if (string.IsNullOrEmpty(valid))
                {
                    Toast.MakeText(Activity, "Please provide valid email(s).", ToastLength.Long).Show();
                    etvEmails.RequestFocus();
                    return;
                }

                // With any rejections the user confirms before sending; with none the request goes
                // out directly.
                if (!string.IsNullOrEmpty(invalid) || !string.IsNullOrEmpty(duplicate))
                {
                    string msg = "Below email(s) are rejected. Do you want to add remaining?\r\n\r\n";
                    if (!string.IsNullOrEmpty(invalid))
                    {
                        msg += "Invalid: " + invalid + "\r\n\r\n";
                    }

                    if (!string.IsNullOrEmpty(duplicate))
                    {
                        msg += "Duplicate: " + duplicate;
                    }

                    // Kept in a local rather than in Sad, so DismissDialogsIfExist does not reach
                    // this dialog; the dismiss callback closes the activity when it is invoked.
                    SimpleAlertDialog sad = new SimpleAlertDialog(Activity, string.Empty, msg, this.OnDialogDismissed);
                    sad.SetNegativeButton("Cancel", (d, a) => { });
                    sad.SetPositiveButton("Add", (av, bm) =>
                    {
                        AddMembers(ja);

                    });
                    sad.Display(true);
                }
                else
                {
                    AddMembers(ja);
                }
            };

            return view;
        }

        /// <summary>
        /// Sends the bulk add request, merges the addresses the server added into the cached member
        /// list, then shows or broadcasts the outcome. An exception closes a progress indicator
        /// still up and is reported; it skips the wake lock release here, which OnStop does
        /// instead.
        /// </summary>
        async void AddMembers(JsonArray ja)
        {
            try
            {
                // Captured before the await so the cache check and the broadcast use this
                // request's board.
                boardId = (Activity as AddMemebers).GetBoardId();

                // Passing OnProgressIndicatorKilled means the activity is closed if the indicator
                // reports being killed.
                Opi = new OptionalProgressIndicator(Activity, this.OnProgressIndicatorKilled);
                Opi.Show("Adding...");
                // The same string goes into both places; a later request on this fragment replaces
                // both, so the comparison after the await tells whether this request is still the
                // current one.
                ProcessTimeStamp = Opi.TimeStamp = DateTime.UtcNow.ToString("yyyyMMddhhmmss");

                ApiBulkAddBoardMembers api = new ApiBulkAddBoardMembers(MainApp.INST);
                api.boardId = (Activity as AddMemebers).GetBoardId();
                api.emails = ja;

                PowerManager pm = PowerManager.FromContext(Android.App.Application.Context);
                // ScreenDim keeps the screen on but dim; the string is only the lock's tag.
                wakeLock = pm.NewWakeLock(WakeLockFlags.ScreenDim, "impop");
                wakeLock.Acquire();

                await api.ExecuteAsync();

                if (api.ResultCode == (int)GbResultCode.Ok)
                {
                    // The server's added array is the source of the count shown to the user and
                    // added to the activity's total.
                    JsonArray jaAddedList = api.Result.Get("added").AsArray();
                    AddedMembersCount = jaAddedList.Count;
                    DAL dal = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
                    // The cache holds one member list under a fixed entity id; it is patched only
                    // when it has a nonzero ID and belongs to the board just updated, and is
                    // otherwise left as is.
                    BoardMembers bm = dal.GetItem<BoardMembers>((int)LocalDBEntityId.MasterBoardMembersTable);

                    if (bm.ID != 0 && bm.Key == boardId)
                    {
                        JsonArray jaMembers = JsonValue.Parse(bm.Members).AsArray();

                        // Each added address is appended only if no cached entry has the same "e"
                        // value (exact, case-sensitive match), so entries already cached are not
                        // repeated; new entries get an empty name and f set to false.
                        for (int i = 0; i < AddedMembersCount; i++)
                        {
                            string mailAdded = jaAddedList[i].AsString();
                            bool flag = false;
                            for (int j = 0; j < jaMembers.Count; j++)
                            {
                                if (jaMembers[j].Get("e").AsString() == mailAdded)
                                {
                                    flag = true;
                                    break;
                                }
                            }

                            if (!flag)
                            {
                                JsonObject jo = new JsonObject();
                                jo.Add("e", JsonValue.CreateStringValue(mailAdded));
                                jo.Add("n", JsonValue.CreateStringValue(""));
                                jo.Add("f", JsonValue.CreateBooleanValue(false));
                                jaMembers.Add(jo);
                            }
                        }

                        // The whole list is written back as one JSON string.
                        bm.Members = jaMembers.Stringify();
                        dal.SaveItem<BoardMembers>(bm);
                    }
                }

                // The result is shown here only when the fragment has not been stopped and the
                // indicator still carries this request's stamp; otherwise it goes out as a
                // broadcast. If OnStop has already cleared Opi, reading its stamp throws, and the
                // catch block ends quietly because Opi is null.
                if (!IsActivityStopped && ProcessTimeStamp == Opi.TimeStamp)
                {
                    // Stored before showing so OnSaveInstanceState can carry it across recreation.
                    BulkApiResult = api.ResultCode;
                    Activity.RunOnUiThread(() =>
                    {
                        if (api.ResultCode == (int)GbResultCode.Ok)
                        {
                            // The server's rejections of this request, as a comma-joined string.
                            RejectedMembers = null;
                            JsonArray jaRjMails = api.Result.Get("rejected").AsArray();
                            for (int i = 0; i < jaRjMails.Count; i++)
                            {
                                if (string.IsNullOrEmpty(RejectedMembers))
                                {
                                    RejectedMembers = jaRjMails[i].AsString();
                                }
                                else
                                {
                                    RejectedMembers = RejectedMembers + ", " + jaRjMails[i].AsString();
                                }
                            }
                            // Counted once here, not each time the summary is shown again.
                            (Activity as AddMemebers).MemberAddCount += AddedMembersCount;
                        }
                        ProcessApiResult(api.ResultCode);
                    });
                }
                else
                {
                    //This case might occure when activity is recreated in between. So in case user added, send broadcast
                    if (api.ResultCode == (int)GbResultCode.Ok && AddedMembersCount > 0)
                    {
                        // Sent synchronously to local receivers with the result code and the board
                        // id, so another screen can pick up the change.
                        Intent intent = new Intent("BoardMemberAdded");
                        intent.PutExtra("code", api.ResultCode);
                        intent.PutExtra("key", boardId);
                        Android.Support.V4.Content.LocalBroadcastManager.GetInstance(Android.App.Application.Context).SendBroadcastSync(intent);
                    }
                }

                Opi.Cancel();
                Opi = null;

                if (wakeLock != null)
                {
                    wakeLock.Release();
                    wakeLock = null;
                }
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
        /// Registers this instance as the host's FragBulk reference.
        /// </summary>
        public override void OnAttach(Android.App.Activity activity)
        {
            base.OnAttach(activity);
            (Activity as AddMemebers).FragBulk = this;
        }

        /// <summary>
        /// Saves the pending result with its count and rejected list, so a recreated instance shows
        /// the same summary.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt("BulkApiResult", BulkApiResult);
            outState.PutInt("AddedMembersCount", AddedMembersCount);
            outState.PutString("RejectedMembers", RejectedMembers);
        }

        /// <summary>
        /// A pending result is replayed on every resume until it is set back to -1; with nothing
        /// pending, the email box is cleared.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if(BulkApiResult != -1)
            {
                ProcessApiResult(BulkApiResult);
            }
            else
            {
                this.etvEmails.Text = string.Empty;
            }
        }

        /// <summary>
        /// Closes open dialogs and releases the wake lock; a request still running then finds Opi
        /// null when it completes.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();
            DismissDialogsIfExist();
            if (wakeLock != null)
            {
                wakeLock.Release();
                wakeLock = null;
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

        void ProcessApiResult(int code)
        {
            switch (code)
            {
                case (int)GbResultCode.Ok:
                    // Example: 3 added and two rejected gives "3 members added successfully."
                    // followed by a blank line and both rejected addresses.
                    string msg = AddedMembersCount.ToString() + " members added successfully.";
                    if(!string.IsNullOrEmpty(RejectedMembers))
                    {
                        msg += "\r\n\r\nThese members are rejected: " + RejectedMembers;
                    }

                    Sad = new SimpleAlertDialog(Activity, string.Empty, msg, this.OnDialogDismissed);
                    Sad.SetPositiveButton("Ok", (b, c) =>
                    {
                        (Activity as AddMemebers).CloseActivity();
                    });
                    // Add more clears only the pending result, so the next resume shows the empty
                    // form instead of this summary.
                    Sad.SetNegativeButton("Add more", (b, c) =>
                    {
                        this.etvEmails.Text = string.Empty;
                        this.etvEmails.RequestFocus();
                        BulkApiResult = -1;
                    });
                    Sad.Display(true);
                    break;

                // Loss of the board or of authorship hands the board id to
                // Global.CrossCheckBoardMembership, then toasts; the result is not kept for
                // replay.
                case (int)GbResultCode.BoardDoesNotExist:
                    Global.CrossCheckBoardMembership(Activity, (Activity as AddMemebers).GetBoardId(), MainApp.INST);
                    Toast.MakeText(Activity, "The board no longer seem to exist.", ToastLength.Short).Show();
                    BulkApiResult = -1;
                    break;

                case (int)GbResultCode.UserNotAuthor:
                    Global.CrossCheckBoardMembership(Activity, (Activity as AddMemebers).GetBoardId(), MainApp.INST);
                    Toast.MakeText(Activity, "You are no longer author of this board.", ToastLength.Short).Show();
                    BulkApiResult = -1;
                    break;

                default:
                    // Any other code, including failures reported by the server, maps to the
                    // shared default error text.
                    Toast.MakeText(Activity, Global.GetDefaultErrorMessage(code), ToastLength.Short).Show();
                    BulkApiResult = -1;
                    break;
            }
        }
    }
}
