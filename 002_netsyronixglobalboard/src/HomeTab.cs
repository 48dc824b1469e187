using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using SeldeMex;

namespace net.syronix.globalboard
{
    /// <summary>
    /// The home screen: the user's boards in four tabs (all, owned, posting, following), with the
    /// board, account and search actions in its menu.
    /// </summary>
    [Activity(Label = "Global Board", Theme = "@style/Theme.AppTheme", Icon = "@drawable/ic_launcher", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class HomeTab : AppCompatActivity
    {
        public BoardListFragment FragAllTab { get; set; }
        public BoardListFragment FragOwnTab { get; set; }
        public BoardListFragment FragPostTab { get; set; }
        public BoardListFragment FragFollowTab { get; set; }

        /// <summary>
        /// The progress of a board operation started from a tab's context menu; results that
        /// arrive as broadcasts close it here.
        /// </summary>
        public OptionalProgressIndicator opi;

        /// <summary>
        /// The feedback button shows once the device holds enough posts, until the user has
        /// started rating the app here.
        /// </summary>
        public bool FeedbackButtonState
        {
            get
            {
                // Counts every row of Post on the device, for all boards, on each read of this
                // property.
                return !MainApp.INST.IsRateAppInitiatedOnThisDevice
                    && new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock).ExecuteScalerValue<int>("select count(*) from Post") >= SeldeMex.Global.MinimumPostCountBeforeFeedback;
            }
        }

        ViewPager pager;
        IMenu menu;
        /// <summary>
        /// Empty means no search; the same text filters all four tabs.
        /// </summary>
        string searchText = string.Empty;
        AppServiceBroadcastReceiver bcReceiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // For a logout command the screen is neither built nor checked for updates.
            if (RunCommand(Intent))
                return;

            (Application as MainApp).ActivityIntroduction?.Finish();
            (Application as MainApp).ActivityIntroduction = null;

            SetContentView(Resource.Layout.home_tab);
            pager = FindViewById<ViewPager>(Resource.Id.homePager);
            HomePagerAdapter adapter = new HomePagerAdapter(SupportFragmentManager);
            adapter.AddFragment(new AllBoardListFragment());
            adapter.AddFragment(new OwnBoardListFragment());
            adapter.AddFragment(new PostBoardListFragment());
            adapter.AddFragment(new FollowBoardListFragment());
            // All four lists stay alive, so every tab follows the broadcasts below.
            pager.OffscreenPageLimit = adapter.Count - 1;
            pager.Adapter = adapter;

            SupportActionBar.NavigationMode = Android.Support.V7.App.ActionBar.NavigationModeTabs;
            // The order of these titles must match the AddFragment order and the arrays in Tabs
            // and CurrentTab, since a tab's position is its page index.
            foreach (string title in new[] { "All", "Own", "Post", "Follow" })
            {
                Android.Support.V7.App.ActionBar.Tab tab = SupportActionBar.NewTab().SetText(title);
                tab.TabSelected += (sender, e) =>
                {
                    pager.CurrentItem = ((Android.Support.V7.App.ActionBar.Tab)sender).Position;
                    // The search item depends on the selected tab, so it is re-evaluated on every
                    // tab change.
                    SetSearchMenuState();
                };
                SupportActionBar.AddTab(tab);
            }
            pager.AddOnPageChangeListener(new HomeViewPageListenerForActionBar(SupportActionBar, this));

            // Opening the home screen checks for updates; offline, SyncService waits for the network.
            Intent reconnect = new Intent(this, typeof(SyncService));
            reconnect.PutExtra(StarterService.ServiceCmdKey, "reconnect");
            MainApp.INST.InitService(reconnect);
        }

        /// <summary>
        /// With SingleTop, an intent for a HomeTab already on top arrives here, which lets the
        /// logout command reach a running home screen.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            RunCommand(intent);
        }

        /// <summary>
        /// The "logout" command of the forced-logout notification.
        /// </summary>
        bool RunCommand(Intent intent)
        {
            // Intents without this command, such as the one from Confirmation, leave the screen as
            // it is.
            if (intent.GetStringExtra("cmd") != "logout")
                return false;
            Global.Logout(this);
            return true;
        }

        protected override void OnStart()
        {
            base.OnStart();
            Instance inst = MainApp.INST;
            bcReceiver = AppServiceBroadcastReceiver.Register(this, OnBroadcastReceived, "IsSyncCallInProgress", inst.BROADCAST_SYNCRONIZATION_SERVICE_STOPPED, inst.BROADCAST_REFRESH_BOARDS, inst.BROADCAST_REFRESH_PROFILEPIC, inst.BROADCAST_BOARD_NAME_CHANGED, inst.BROADCAST_BOARD_TYPE_CHANGED, inst.TEXT_POST_RECEIVED, inst.BROADCAST_FOLLOW_BOARD_COMPLETED);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The session is checked on every return to the foreground.
            Global.LogoutIfSessionIsExpired(this);
        }

        protected override void OnStop()
        {
            base.OnStop();
            // The receiver may be absent, and clearing the field makes a second stop do nothing.
            if (bcReceiver != null)
            {
                bcReceiver.Unregister();
                bcReceiver = null;
            }
        }

        IEnumerable<BoardListFragment> Tabs
        {
            // Tabs whose fragment or view does not exist yet are skipped, so updates reach only
            // lists that are built.
            get { return new[] { FragAllTab, FragOwnTab, FragPostTab, FragFollowTab }.Where(f => f != null && f.View != null); }
        }

        BoardListFragment CurrentTab
        {
            // Indexed by the selected tab; may be null until that tab's fragment has been set.
            get { return new[] { FragAllTab, FragOwnTab, FragPostTab, FragFollowTab }[SupportActionBar.SelectedNavigationIndex]; }
        }

        /// <summary>
        /// Keeps the lists in step with the services' results; returns false for a result shown
        /// here, so no notification repeats it.
        /// </summary>
        bool OnBroadcastReceived(string action, int code, Intent intent)
        {
            Instance inst = MainApp.INST;
            string key = intent.GetStringExtra(SeldeMex.Global.ExtraKey);
            // May be null; a toast appears only when a message was sent.
            string message = intent.GetStringExtra(StringTable.Get(13988));

            if (action == "IsSyncCallInProgress" || action == inst.BROADCAST_SYNCRONIZATION_SERVICE_STOPPED)
            {
                foreach (BoardListFragment tab in Tabs)
                    tab.SetRefreshIndicator(action == "IsSyncCallInProgress");
            }
            else if (action == inst.BROADCAST_REFRESH_BOARDS || action == inst.BROADCAST_BOARD_TYPE_CHANGED || action == inst.BROADCAST_FOLLOW_BOARD_COMPLETED)
            {
                foreach (BoardListFragment tab in Tabs)
                    tab.UpdateBoards(searchText);
            }
            else if (action == inst.BROADCAST_BOARD_NAME_CHANGED || action == inst.TEXT_POST_RECEIVED || action == StringTable.Get(14494))
            {
                foreach (BoardListFragment tab in Tabs)
                    tab.UpdateQuickDetail(key);
            }
            else if (action == inst.BROADCAST_REFRESH_PROFILEPIC)
            {
                foreach (BoardListFragment tab in Tabs)
                    tab.UpdateProfilePicture(key);
            }
            else if (action == StringTable.Get(3156))
            {
                // The session was ended, e.g. after a refused relogin.
                Global.LogoutIfSessionIsExpired(this);
                return false;
            }
            else if (action == StringTable.Get(14546) || action == StringTable.Get(1638) || action == StringTable.Get(16394))
            {
                // Unfollow, removal from the device, follow and password change end their
                // progress here.
                if (opi != null)
                {
                    opi.Cancel();
                    opi = null;
                }
                // A board is removed from the lists only when the service reports success.
                if (action == StringTable.Get(14546) && code == 200)
                {
                    foreach (BoardListFragment tab in Tabs)
                        tab.RemoveBoard(key);
                }
                else if (action == StringTable.Get(1638) && (code == 200 || code == 274))
                {
                    FragAllTab?.AddBoard(key);
                    FragFollowTab?.AddBoard(key);
                }
                if (!string.IsNullOrEmpty(message))
                    Toast.MakeText(this, message, ToastLength.Long).Show();
                return false;
            }
            // True leaves results not handled here to other listeners.
            return true;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.home_menu, menu);
            this.menu = menu;
            SetSearchMenuState();
            return true;
        }

        /// <summary>
        /// Search is offered while the tab has boards, or a search is in force that may be cleared.
        /// </summary>
        public void SetSearchMenuState()
        {
            IMenuItem search = menu?.FindItem(Resource.Id.mnuSearch);
            BoardListFragment tab = CurrentTab;
            if (search != null && tab != null && tab.View != null)
                search.SetEnabled(!string.IsNullOrEmpty(searchText) || tab.GetItemCount() > 0);
        }

        /// <summary>
        /// The x position of the new-board button in the action bar; 0 while it is not laid out.
        /// </summary>
        public float GetNewBoardX()
        {
            View button = FindViewById(Resource.Id.mnuNewBoard);
            // The button's centre, e.g. Left 600 and Width 96 give 648.
            return button == null ? 0 : button.Left + button.Width / 2f;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.mnuSearch:
                    AskForText("Search boards", "Board name", searchText, "Search", text =>
                    {
                        // An empty entry sets searchText back to empty, as at start.
                        searchText = text.Trim();
                        foreach (BoardListFragment tab in Tabs)
                            tab.UpdateBoards(searchText);
                    });
                    break;
                case Resource.Id.mnuNewBoard:
                    StartActivity(new Intent(this, typeof(CreateBoard)));
                    break;
                case Resource.Id.mnuFollowBoard:
                    AskForText("Follow a board", "Board ID", string.Empty, "Follow", text =>
                    {
                        // Ids are trimmed and lowercased; the id is sent both as id and as display
                        // name.
                        string boardId = text.Trim().ToLower();
                        Intent intent = new Intent(this, typeof(AppService));
                        intent.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(1638));
                        intent.PutExtra(StringTable.Get(722), boardId);
                        intent.PutExtra(StringTable.Get(786), boardId);
                        // Closed by OnBroadcastReceived when the follow result arrives.
                        opi = new OptionalProgressIndicator(this);
                        opi.Show("Following...");
                        MainApp.INST.InitService(intent);
                    });
                    break;
                case Resource.Id.mnuChangePassword:
                    {
                        View view = LayoutInflater.Inflate(Resource.Layout.change_password, null);
                        SimpleAlertDialog dlg = new SimpleAlertDialog(this, "Change password", null);
                        dlg.SetPositiveButton("Change", (sender, e) =>
                        {
                            Intent intent = new Intent(this, typeof(AppService));
                            intent.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(3644));
                            // Passwords are sent exactly as typed, without trimming.
                            intent.PutExtra(StringTable.Get(3674), view.FindViewById<EditText>(Resource.Id.etOldPassword).Text);
                            intent.PutExtra(StringTable.Get(3700), view.FindViewById<EditText>(Resource.Id.etNewPassword).Text);
                            opi = new OptionalProgressIndicator(this);
                            opi.Show("Changing password...");
                            MainApp.INST.InitService(intent);
                        });
                        dlg.SetNegativeButton("Cancel", (sender, e) => { });
                        dlg.Display(true, null, view);
                        break;
                    }
                case Resource.Id.mnuMobileLinking:
                    StartActivity(new Intent(this, typeof(MobileLinking)));
                    break;
                case Resource.Id.mnuLogout:
                    Global.Logout(this);
                    break;
            }
            return true;
        }

        void AskForText(string title, string hint, string text, string button, Action<string> onEntered)
        {
            // The root of text_prompt must be an EditText, or this cast throws.
            EditText field = (EditText)LayoutInflater.Inflate(Resource.Layout.text_prompt, null);
            field.Hint = hint;
            field.Text = text;
            SimpleAlertDialog dlg = new SimpleAlertDialog(this, title, null);
            // The text is read when the button is pressed and passed untrimmed; each caller trims
            // it.
            dlg.SetPositiveButton(button, (sender, e) => onEntered(field.Text));
            dlg.SetNegativeButton("Cancel", (sender, e) => { });
            dlg.Display(true, null, field);
        }
    }
}
