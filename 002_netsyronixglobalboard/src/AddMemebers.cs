using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V7.App;

namespace net.syronix.globalboard
{
    /// <summary>
    /// Adds members to an owned private board, one by email or many from a list, on two tabs.
    /// </summary>
    [Activity(Label = "Add members", Theme = "@style/Theme.AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddMemebers : AppCompatActivity
    {
        public AddSingleMemberFragment FragSingle { get; set; }
        public AddBulkMemberFragment FragBulk { get; set; }

        /// <summary>
        /// Members added while the screen is open; on closing, a count above 0 is announced as
        /// "BoardMemberAdded".
        /// </summary>
        public int MemberAddCount { get; set; }

        string boardId;
        ViewPager pager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            boardId = Intent.GetStringExtra("boardId");
            SetContentView(Resource.Layout.add_members);
            pager = FindViewById<ViewPager>(Resource.Id.addMemberPager);
            AddMemberPageAdapter adapter = new AddMemberPageAdapter(SupportFragmentManager);
            // The pages must be added in the same order as the tab titles below. A tab's position
            // is used as the page index.
            adapter.AddFragment(new AddSingleMemberFragment());
            adapter.AddFragment(new AddBulkMemberFragment());
            pager.Adapter = adapter;

            SupportActionBar.NavigationMode = Android.Support.V7.App.ActionBar.NavigationModeTabs;
            foreach (string title in new[] { "Single", "Bulk" })
            {
                Android.Support.V7.App.ActionBar.Tab tab = SupportActionBar.NewTab().SetText(title);
                tab.TabSelected += (sender, e) =>
                {
                    // Tab position 0 opens the single page and position 1 opens the bulk page.
                    pager.CurrentItem = ((Android.Support.V7.App.ActionBar.Tab)sender).Position;
                };
                SupportActionBar.AddTab(tab);
            }
            pager.AddOnPageChangeListener(new AddMemberViewPageListenerForActionBar(SupportActionBar, this));
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetFragmentsStopped(false);
        }

        /// <summary>
        /// The fragments are told before they stop, so a request that ends later is announced
        /// instead of shown.
        /// </summary>
        protected override void OnStop()
        {
            SetFragmentsStopped(true);
            base.OnStop();
        }

        /// <summary>
        /// Either fragment may not be set yet, so each one is checked.
        /// </summary>
        void SetFragmentsStopped(bool stopped)
        {
            if (FragSingle != null)
                FragSingle.IsActivityStopped = stopped;
            if (FragBulk != null)
                FragBulk.IsActivityStopped = stopped;
        }

        public string GetBoardId()
        {
            return boardId;
        }

        public override void OnBackPressed()
        {
            CloseActivity();
        }

        public void CloseActivity()
        {
            // Nothing is broadcast when no member was added.
            if (MemberAddCount > 0)
            {
                Intent intent = new Intent("BoardMemberAdded");
                intent.PutExtra("code", 200);
                intent.PutExtra("key", boardId);
                // The sync send runs the receivers before Finish closes the screen.
                LocalBroadcastManager.GetInstance(this).SendBroadcastSync(intent);
            }
            Finish();
        }
    }
}
