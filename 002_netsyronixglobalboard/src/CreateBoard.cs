/*
 * Lets the user pick a board ID, an optional display name and private or public access, checks
 * them, and hands a create request to AppService through an intent. The outcome arrives as a local
 * broadcast to a receiver that is registered only between OnStart and OnStop, and goes to
 * OnCreateBoardCallCompleted. While the screen is stopped, OnResume recovers the outcome from
 * MainApp's ApiCreateBoard state, key and result code instead. The request ID, board type, result
 * code and limit text survive recreation through the saved-state bundle, and they hold a pending
 * outcome until its dialog is acknowledged. On success a welcome post is stored in the background
 * and handed to PostServiceEx.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Runtime;
using SeldeMex;

namespace net.syronix.globalboard
{
	[Activity(Label="Create Board", Icon="@drawable/ic_launcher", MainLauncher=false, Theme="@style/Theme.AppTheme", ScreenOrientation=ScreenOrientation.Portrait)]			
    public class CreateBoard : AppCompatActivity
    {
        /// <summary>
        /// -1 means no result is waiting to be acknowledged. Any other value is the last handled
        /// result code. The dialog buttons set it back to -1, and OnResume replays it so the dialog
        /// comes back after the activity is recreated.
        /// </summary>
        private int apiResultCode = -1;
        private AppServiceBroadcastReceiver bcReceiver;
        /// <summary>
        /// Holds "pr" or "pu" as chosen at submit. It picks the success message and the welcome
        /// post's board type.
        /// </summary>
        private string requestedBoardType = string.Empty;
        /// <summary>
        /// Holds the ID of the request in flight. Broadcasts whose "key" differs are ignored. An
        /// empty value means nothing was submitted from this screen, or its error was acknowledged.
        /// </summary>
        private string requestedBoardId = string.Empty;
        /// <summary>
        /// Extra text that came with a 278 result. It is saved with the state, so a replay after
        /// recreation shows the same message.
        /// </summary>
        private string limitError = string.Empty;
        /// <summary>
        /// Shown while a request is in flight and cancelled when a result is handled or the screen
        /// stops. The callback handed to it finishes the activity.
        /// </summary>
        private OptionalProgressIndicator opi;
        /// <summary>
        /// Holds only the latest dialog. Each new dialog replaces the reference, and OnStop
        /// dismisses whatever is held.
        /// </summary>
        private SimpleAlertDialog prompt;
        private EditText tvBoardId;
        private EditText tvDisplayName;
        private ImageView iBid;
        private ImageView iBname;
        private ImageView iBtype;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.create_board);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // Restores the request state on recreation, so OnResume can replay a handled result or
            // show progress again for a pending one.
            if (savedInstanceState != null)
            {
                apiResultCode = savedInstanceState.GetInt("apiResultCode");
                requestedBoardId = savedInstanceState.GetString("requestedBoardId");
                requestedBoardType = savedInstanceState.GetString("requestedBoardType");
                limitError = savedInstanceState.GetString("limitError");
            }
            tvBoardId = FindViewById<EditText>(Resource.Id.create_board_tvBoardId);
            tvDisplayName = FindViewById<EditText>(Resource.Id.create_board_tvDisplayName);
            FindViewById<Button>(Resource.Id.create_button).Click += delegate
            {
                CreateBoardProcess();
            };
            iBid = FindViewById<ImageView>(Resource.Id.create_board_iBid);
            iBname = FindViewById<ImageView>(Resource.Id.create_board_iBname);
            iBtype = FindViewById<ImageView>(Resource.Id.create_board_iBtype);
            // Each of the three info icons opens a dismissable hint dialog whose Ok button does
            // nothing.
            iBid.Click += delegate (object b, EventArgs c)
            {
                prompt = new SimpleAlertDialog(this, -1, Resource.String.board_id_hint);
                prompt.SetPositiveButton("Ok", delegate (object d, DialogClickEventArgs e) { });
                prompt.Display(dismissable: true);
            };
            iBname.Click += delegate (object b, EventArgs c)
            {
                prompt = new SimpleAlertDialog(this, -1, Resource.String.board_name_hint);
                prompt.SetPositiveButton("Ok", delegate (object d, DialogClickEventArgs e) { });
                prompt.Display(dismissable: true);
            };
            iBtype.Click += delegate (object b, EventArgs c)
            {
                prompt = new SimpleAlertDialog(this, -1, Resource.String.board_permission_hint);
                prompt.SetPositiveButton("Ok", delegate (object d, DialogClickEventArgs e) { });
                prompt.Display(dismissable: true);
            };
        }

        /// <summary>
        /// These keys must match the ones read back in OnCreate, or the pending state is lost when
        /// the activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt("apiResultCode", apiResultCode);
            outState.PutString("requestedBoardId", requestedBoardId);
            outState.PutString("requestedBoardType", requestedBoardType);
            outState.PutString("limitError", limitError);
        }

        /// <summary>
        /// Validates the input, shows progress, records the ID and type in fields, and sends one
        /// intent to AppService. Any validation failure shows a dialog and returns before anything
        /// is sent.
        /// </summary>
        private void CreateBoardProcess()
        {
            var imm = (InputMethodManager)GetSystemService(InputMethodService);
            imm.HideSoftInputFromWindow(tvDisplayName.WindowToken, HideSoftInputFlags.None);
            // This local shadows the field. Input like "  My-Board " becomes "my-board". The field
            // is assigned only after both checks pass, so a rejected entry leaves the earlier
            // request ID in place.
            string requestedBoardId = tvBoardId.Text.Trim().ToLower();
            if (!SeldeMex.Global.IsBoardIdValid(requestedBoardId))
            {
                prompt = new SimpleAlertDialog(this, "Invalid Board ID", Resources.GetString(Resource.String.err_invalid_board_id));
                prompt.SetPositiveButton("Ok", delegate (object b, DialogClickEventArgs c) { });
                prompt.Display(dismissable: true);
                return;
            }

            string displayname = tvDisplayName.Text.Trim();
            if(string.IsNullOrEmpty(displayname))
            {
                // An empty display name is derived from the ID, so "my-board" becomes "my board".
                // The derived name still goes through the display-name check.
                displayname = requestedBoardId.Replace("-", " ").Trim();
            }

            if (!SeldeMex.Global.IsDisplayNameValid(displayname))
            {
                prompt = new SimpleAlertDialog(this, "Invalid Display Name", Resources.GetString(Resource.String.err_invalid_dn));
                prompt.SetPositiveButton("Ok", delegate (object b, DialogClickEventArgs c) { });
                prompt.Display(dismissable: true);
                return;
            }
            opi = new OptionalProgressIndicator(this, OnProgressIndicatorKilled);
            opi.Show("Creating board...");
            RadioButton rb = FindViewById<RadioButton>(Resource.Id.create_board_rbPrivate);
            // The ID is set before the service is started, so a broadcast whose key matches this
            // ID is accepted by OnCreateBoardCallCompleted.
            this.requestedBoardId = requestedBoardId;
            // The profile document carries only the display name and is sent as JSON next to the
            // separate ID and name extras.
            BoardProfileDoc doc = new BoardProfileDoc();
            doc.dn = displayname;
            Intent intent = new Intent(this, typeof(AppService));
            intent.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(1058));
            intent.PutExtra(StringTable.Get(722), requestedBoardId);
			intent.PutExtra(StringTable.Get(786), displayname);
            intent.PutExtra(StringTable.Get(1092), doc.GetJsonString());
            // A checked private radio button sends "pr", and anything else sends "pu". The same
            // value is kept for the result dialog and the welcome post.
            if (rb.Checked)
            {
                intent.PutExtra(StringTable.Get(14), "pr");
                this.requestedBoardType = "pr";
            }
            else
            {
                intent.PutExtra(StringTable.Get(14), "pu");
                this.requestedBoardType = "pu";
            }
            MainApp.INST.InitService(intent);
        }

        private void OnProgressIndicatorKilled()
        {
            this.Finish();
        }


        /// <summary>
        /// Registration is paired with the unregister call in OnStop. Broadcasts sent while the
        /// screen is stopped are missed, which is why OnResume asks MainApp for the stored outcome.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            bcReceiver = new AppServiceBroadcastReceiver(OnCreateBoardCallCompleted, this);
            IntentFilter appBcFilter = new IntentFilter("Global");
            Global.InitAppIntentFilter(appBcFilter);
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(bcReceiver, appBcFilter);
        }

        /// <summary>
        /// Runs in order of priority. An already handled result is replayed without an intent, so
        /// no welcome post is sent. Otherwise a pending request either shows progress again while
        /// MainApp reports busy, or takes up MainApp's stored result when its key matches.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            Global.LogoutIfSessionIsExpired(this);
            if (apiResultCode != -1)
            {
                Intent intent = new Intent();
                intent.PutExtra("source", "resume");
                OnCreateBoardCallCompleted(StringTable.Get(1058), apiResultCode);
                return;
            }
            // A non-empty ID means this screen submitted a request that has not been rejected or
            // acknowledged.
            if (!string.IsNullOrEmpty(requestedBoardId))
            {
                if ((Application as MainApp).ApiCreateBoardState == SeldeMex.Global.ASCBusy)
                {
                    opi = new OptionalProgressIndicator(this, OnProgressIndicatorKilled);
                    opi.Show("Creating board...");
                }
                else if ((Application as MainApp).ApiCreateBoardKey == requestedBoardId)
                {
                    // A result that arrived while the screen was stopped is taken up as if live.
                    Intent intent = new Intent();
                    intent.PutExtra(SeldeMex.Global.ExtraKey,requestedBoardId);
                    OnCreateBoardCallCompleted(StringTable.Get(1058), (Application as MainApp).ApiCreateBoardResultCode, intent);
                }
            }
            else
            {
                (Application as MainApp).ApiCreateBoardKey = string.Empty;
            }
        }

        /// <summary>
        /// Tears down the receiver, the progress indicator and the dialog. Exceptions from cancel
        /// or dismiss are swallowed so the stop completes, and a reference is nulled only when its
        /// call succeeded.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            LocalBroadcastManager.GetInstance(this).UnregisterReceiver(bcReceiver);
            bcReceiver.Dispose();
            bcReceiver = null;
            if (opi != null)
                try
                {
                    opi.Cancel();
                    opi = null;
                }
                catch (Exception) { }
            if (prompt != null)
                try
                {
                    prompt.Dismiss();
                    prompt = null;
                }
                catch (Exception) { }
        }

		/// <summary>
		/// The home arrow finishes the screen. Every item reports as handled because the method
		/// always returns true.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
            switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					this.Finish();
					break;
                default:
                    break;
			}
			return true;
		}

        /// <summary>
        /// Builds the welcome post on the UI thread and stores it on a worker task. PostServiceEx
        /// is started only when AddPost reports success, and it gets the post's key as "postId".
        /// </summary>
        private void SendWelcomePost(string boardId)
        {
            Post post = new Post();
            post.Content = this.Resources.GetString(Resource.String.first_post_content);
            post.ContentEncoding = "base64";
            post.Type = 1;
            post.Direction = 2;
            post.State = -5;
            post.IsRead = true;
            post.BoardId = boardId;
            // The stored "pr" or "pu" choice is converted into the local board type for the post.
            post.BoardType = SeldeMex.Global.ConvertToLocalBoardType(requestedBoardType);
            post.PostedBy = MainApp.INST.LoggedInUserId;
            post.PostedAt = DateTime.UtcNow;
            // The key is built from the UTC posting time down to the second.
            post.Key = post.PostedAt.ToString("yyyyMMddHHmmss");
            // The activity is captured so the worker task can use it as the intent's context.
            CreateBoard thisActivity = this;
            Task.Run(
                () =>
                {
                    DAL dal = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
                    if (SeldeMex.Global.AddPost(post, dal))
                    {
                        Intent intent = new Intent(thisActivity, typeof(PostServiceEx));
                        intent.PutExtra("postId", post.Key);
                        intent.PutExtra("cmd", "run");
                        this.StartService(intent);
                    }
                });
        }

        /// <summary>
        /// Returns false when the result was handled and true when it was ignored, either because
        /// the identifier differs or because the broadcast key does not match requestedBoardId. A
        /// replay with apiResultCode set passes the check without an intent.
        /// </summary>
        private bool OnCreateBoardCallCompleted(string identifier, int code, Intent intent = null)
        {
            if (identifier == StringTable.Get(1058))
            {
                if (apiResultCode != -1 || (intent.GetStringExtra(SeldeMex.Global.ExtraKey) == requestedBoardId))
                {
                    // Recording the code first means a recreation before acknowledgement replays
                    // the same dialog.
                    apiResultCode = code;
                    switch (code)
                    {
                        case 200:
                            // The welcome post is sent when the result first reaches this screen,
                            // live or recovered on resume. A replay of a result already shown has
                            // no intent and skips it, so a board gets one welcome post.
                            if(intent != null && intent.GetStringExtra("source") != "resume")
                            {
                                this.SendWelcomePost(requestedBoardId);
                            }
                            prompt = requestedBoardType == "pr" ? new SimpleAlertDialog(this, "Board created successfully.", Resource.String.msg_created_private_Board) : new SimpleAlertDialog(this, "Board created successfully.", Resource.String.msg_created_public_Board);
                            // The dialog cannot be dismissed, so the user must choose. "Now" opens
                            // BoardProfile for the new ID and "Later" only finishes, and both
                            // clear the code.
                            prompt.SetPositiveButton("Now", delegate (object b, DialogClickEventArgs c)
                            {
                                apiResultCode = -1;
                                Intent iBoardProfile = new Intent(this, typeof(BoardProfile));
                                iBoardProfile.PutExtra("boardId", requestedBoardId);
                                this.StartActivity(iBoardProfile);
                                this.Finish();
                            });
                            prompt.SetNegativeButton("Later", delegate (object b, DialogClickEventArgs c)
                            {
                                apiResultCode = -1;
                                this.Finish();
                            });
                            prompt.Display(dismissable: false);
                            break;
                        case 274:
                            // Both the dismiss callback and Ok clear the code and the request ID.
                            // The screen stays open so the user can try another ID.
                            prompt = new SimpleAlertDialog(this, "Board ID not available.", "Board with this ID already exist, please try another option.", delegate { apiResultCode = -1; requestedBoardId = string.Empty; });
                            prompt.SetPositiveButton("Ok", delegate (object b, DialogClickEventArgs c)
                            {
                                apiResultCode = -1;
                                requestedBoardId = string.Empty;
                            });
                            prompt.Display(dismissable: true, onDismissed: null);
                            break;
                        case 278:
                            // A live result takes its limit text from the intent. On a replay the
                            // intent is null and the saved text is kept, and empty text falls back
                            // to the generic message.
                            if(intent != null)
                            {
                                limitError = intent.GetStringExtra(StringTable.Get(14000));
                            }
                            if (string.IsNullOrEmpty(limitError))
                            {
                                prompt = new SimpleAlertDialog(this, "Oops!", "You have already created maximum allowed boards.", delegate { apiResultCode = -1; requestedBoardId = string.Empty; });
                                prompt.SetPositiveButton("Ok", delegate (object b, DialogClickEventArgs c)
                                {
                                    apiResultCode = -1;
                                    requestedBoardId = string.Empty;
                                });
                            }
                            else
                            {
                                prompt = new SimpleAlertDialog(this, "Oops!", "You have reached a limit. " + limitError, delegate { apiResultCode = -1; requestedBoardId = string.Empty; });
                                prompt.SetPositiveButton("Ok", delegate (object b, DialogClickEventArgs c)
                                {
                                    apiResultCode = -1;
                                    requestedBoardId = string.Empty;
                                });
                            }
                            prompt.Display(true, null);
                            break;
                        case 273:
                            // Ok clears the code and closes the screen instead of allowing a
                            // retry.
                            prompt = new SimpleAlertDialog(this, "Oops!", "Your board is not created because new board creation is temporarily on hold. Kindly try creating board again after few days.");
                            prompt.SetPositiveButton("Ok", delegate (object b, DialogClickEventArgs c)
                            {
                                apiResultCode = -1;
                                this.Finish();
                            });
                            prompt.Display(true, null);
                            break;
                        default:
                            // Any other code takes its message from GetDefaultErrorMessage and
                            // clears the request like the 274 case does.
                            prompt = new SimpleAlertDialog(this, "Operation failed.", SeldeMex.Global.GetDefaultErrorMessage(code), delegate { apiResultCode = -1; requestedBoardId = string.Empty; });
                            prompt.SetPositiveButton("Ok", delegate (object b, DialogClickEventArgs c)
                            {
                                apiResultCode = -1;
                                requestedBoardId = string.Empty;
                            });
                            prompt.Display(dismissable: true, onDismissed: null);
                            break;
                    }
                    // Progress is removed only after the result dialog is up. The failure is
                    // swallowed as it is in OnStop.
                    if (opi != null)
                    {
                        try
                        {
                            opi.Cancel();
                            opi = null;
                        }
                        catch (Exception) { }
                    }
                    return false;
                }
                return true;
            }
            return true;
        }
	}
}
