using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Microsoft.WindowsAzure.MobileServices;
using SeldeMex;

namespace net.syronix.globalboard
{
    /// <summary>
    /// A board's settings from its context menu: the owner's one-time codes for a posting right
    /// and for ownership, and the users who hold a posting right (tap one to revoke it). Any
    /// holder of the board reaches its own posting right here, and a follower starts taking the
    /// board over, which needs a new login as deleting a board does.
    /// </summary>
    [Activity(Label = "Owner settings", Theme = "@style/Theme.AppTheme", Icon = "@drawable/ic_launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class OwnerPreferences : AppCompatActivity
    {
        string boardId;
        string boardDn;
        TextView tvNoUsers;
        ListView lvUsers;
        ProgressIndicator prg;
        OptionalProgressIndicator opi;
        AppServiceBroadcastReceiver bcReceiver;
        /// <summary>
        /// The holders of a posting right as { user id, name }.
        /// </summary>
        readonly List<string[]> users = new List<string[]>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.owner_preferences);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            boardId = Intent.GetStringExtra("boardId");
            boardDn = Intent.GetStringExtra("boardDn");
            FindViewById<TextView>(Resource.Id.op_tvBoardName).Text = boardDn;
            tvNoUsers = FindViewById<TextView>(Resource.Id.op_tvNoUsers);
            lvUsers = FindViewById<ListView>(Resource.Id.op_lvUsers);
            lvUsers.Adapter = new UserListAdapter(this, users);
            lvUsers.ItemClick += (s, e) => ConfirmRevoke(users[e.Position]);

            FindViewById<Button>(Resource.Id.op_btnPostRightOtp).Click += (s, e) => GenerateOtp(new ApiGeneratePostRightOTP(MainApp.INST) { boardId = boardId });
            FindViewById<Button>(Resource.Id.op_btnOwnershipOtp).Click += (s, e) => GenerateOtp(new ApiGenerateOwnershipOTP(MainApp.INST) { boardId = boardId });
            FindViewById<Button>(Resource.Id.op_btnPostingRight).Click += (s, e) =>
            {
                Intent intent = new Intent(this, typeof(PostingRightName));
                intent.PutExtra("boardId", boardId);
                intent.PutExtra("boardDn", boardDn);
                StartActivity(intent);
            };
            FindViewById<Button>(Resource.Id.op_btnTakeOwnership).Click += (s, e) => ConfirmTakeOver();
        }

        protected override void OnStart()
        {
            base.OnStart();
            bcReceiver = AppServiceBroadcastReceiver.Register(this, OnServiceResult);
            LoadUsers();
        }

        protected override void OnStop()
        {
            base.OnStop();
            bcReceiver.Unregister();
            bcReceiver = null;
            try
            {
                prg?.Cancel();
                prg = null;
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

        async void LoadUsers()
        {
            tvNoUsers.Text = "Loading...";
            ApiGetPostRightUsers api = new ApiGetPostRightUsers(MainApp.INST) { boardId = boardId };
            await api.ExecuteAsync(MainApp.INST.WebRequestUI);
            RunOnUiThread(() =>
            {
                users.Clear();
                if (api.ResultCode == ResultCodeCode.OK)
                {
                    foreach (var user in api.Result.Get("users").AsArray())
                        users.Add(new[] { user.Get("userId").AsString(), user.Get("userName").AsString() });
                    tvNoUsers.Text = users.Count == 0 ? "No one holds a posting right." : string.Empty;
                }
                else
                {
                    tvNoUsers.Text = Global.GetDefaultErrorMessage(api.ResultCode);
                }
                ((BaseAdapter)lvUsers.Adapter).NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// The server sends the new code to the owner, who hands it on.
        /// </summary>
        async void GenerateOtp(ApiBase api)
        {
            prg = new ProgressIndicator(this);
            prg.Show("Requesting a one-time code...");
            await api.ExecuteAsync(prg.WebReq);

            // prg is cleared in OnStop; the result is then dropped.
            if (prg != null)
            {
                RunOnUiThread(() =>
                {
                    string msg = api.ResultCode == ResultCodeCode.OK ? "A one-time code has been sent to you." : Global.GetDefaultErrorMessage(api.ResultCode);
                    Toast.MakeText(this, msg, ToastLength.Long).Show();
                });
                try
                {
                    prg.Cancel();
                    prg = null;
                }
                catch (Exception) { }
            }
        }

        void ConfirmRevoke(string[] user)
        {
            SimpleAlertDialog dlg = new SimpleAlertDialog(this, -1, "Revoke the posting right of " + user[1] + "?");
            dlg.SetPositiveButton("Revoke", (s, e) =>
            {
                Intent intent = new Intent(this, typeof(AppService));
                intent.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(13846));
                intent.PutExtra(StringTable.Get(722), boardId);
                intent.PutExtra(StringTable.Get(786), boardDn);
                intent.PutExtra(StringTable.Get(16106), user[0]);
                opi = new OptionalProgressIndicator(this);
                opi.Show("Revoking...");
                MainApp.INST.InitService(intent);
            });
            dlg.SetNegativeButton("Cancel", (s, e) => { });
            dlg.Display();
        }

        /// <summary>
        /// Saved as the pending critical operation of type 2; after the next login Confirmation
        /// asks for the owner's one-time code.
        /// </summary>
        void ConfirmTakeOver()
        {
            SimpleAlertDialog dlg = new SimpleAlertDialog(this, "Take over " + boardDn + "?", "Log in again to confirm, then enter the one-time code the owner gave you.");
            dlg.SetPositiveButton("Relogin", (s, e) =>
            {
                DAL dhand = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
                CriticalOp op = dhand.GetItem<CriticalOp>("operation");
                op.Key = "operation";
                op.Type = 2;
                op.BoardId = boardId;
                if (dhand.SaveItem<CriticalOp>(op) != 0)
                    Global.Logout(this);
                else
                    Toast.MakeText(this, "Operation failed.", ToastLength.Short).Show();
            });
            dlg.SetNegativeButton("Cancel", (s, e) => { });
            dlg.Display();
        }

        bool OnServiceResult(string action, int code, Intent intent)
        {
            if (action != StringTable.Get(16124) || intent.GetStringExtra(SeldeMex.Global.ExtraKey) != boardId)
                return true;
            if (opi != null)
            {
                opi.Cancel();
                opi = null;
            }
            Toast.MakeText(this, intent.GetStringExtra(StringTable.Get(13928)), ToastLength.Long).Show();
            LoadUsers();
            return false;
        }

        class UserListAdapter : BaseAdapter<string[]>
        {
            readonly Activity activity;
            readonly List<string[]> users;

            public UserListAdapter(Activity activity, List<string[]> users)
            {
                this.activity = activity;
                this.users = users;
            }

            public override string[] this[int position]
            {
                get { return users[position]; }
            }

            public override int Count
            {
                get { return users.Count; }
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                TextView view = convertView as TextView ?? new TextView(activity);
                view.Text = users[position][1] + " (" + users[position][0] + ")";
                return view;
            }
        }
    }
}
