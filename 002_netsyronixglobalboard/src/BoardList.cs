/*
 * Shows the signed-in user's boards as a swipe-to-refresh list, one fragment per home tab, and
 * also provides a small fragment for browsing the device file system. Each tab subclass sets
 * searchTab in its constructor and registers itself on the host HomeTab in OnAttach.
 * BoardListFragment builds its views in OnCreateView, reloads the adapter in OnResume and then
 * toggles the empty-state views. Add, remove and update calls take a board key, read the row from
 * the local Board table and patch the adapter in place. FilePickerFragment tracks
 * selectedDirectory, fills its adapter from one directory at a time and reports files and paths to
 * a host that must implement FileSelector.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;

using Android.OS;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using CA = Android.Content.PM.ConfigChanges;
using SupportFragment = Android.Support.V4.App.Fragment;
using SupportListFragment = Android.Support.V4.App.ListFragment;
using SupportFragmentManager = Android.Support.V4.App.FragmentManager;

using SeldeMex;

namespace net.syronix.globalboard
{
    /// <summary>
    /// List of boards for one home tab. It must be attached to a HomeTab before OnCreateView runs,
    /// because the adapter and many handlers use HomeActivity.
    /// </summary>
    public class BoardListFragment : SupportFragment
    {
        /// <summary>
        /// Tab selectors. The adapter receives them in UpdateBoardList to filter its rows, and
        /// CheckNoBoardCondition switches on them to pick the empty-state views.
        /// </summary>
        public const int SEARCH_ALL_TAB = -1, SEARCH_OWNED_TAB = 1, SEARCH_POSTER_TAB = 2, SEARCH_FOLLOWER_TAB = 3;

        /// <summary>
        /// Set only by the subclass constructors. If it stays 0, no case in CheckNoBoardCondition
        /// matches, and its empty-state views are left as they were.
        /// </summary>
        public int searchTab;

        /// <summary>
        /// Stays null until OnCreateView runs, so CheckNoBoardCondition can tell that no layout
        /// exists yet and do nothing.
        /// </summary>
        View view = null;
        InfoCanvasView svInfo = null;
        /// <summary>
        /// Kept so OnDestroyView can remove the same listener instance that OnCreateView added.
        /// </summary>
        UILayoutListener uill = null;
        /// <summary>
        /// Set in OnAttach with an "as" cast. It is null when the host is not a HomeTab, and most
        /// members here then fail when they dereference it.
        /// </summary>
        public HomeTab HomeActivity;
        ListView listView;
        HomeListAdapter listAdapter;
        SwipeRefreshLayout srLayout;
        Android.Support.Design.Widget.FloatingActionButton feedbackButton;

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            HomeActivity = activity as HomeTab;
        }

        /// <summary>
        /// Reads the adapter created in OnCreateView, so it can be used only after the view exists.
        /// </summary>
        public int BoardCount
        {
            get { return listAdapter.Count; }
        }

        void FeedbackButton_Click(object sender, EventArgs e)
        {
            StartActivity(new Intent(Activity, typeof(Feedback)));
        }

        // see
        // http://developer.android.com/guide/topics/ui/layout/xml.html
        public override View OnCreateView (LayoutInflater inflater, ViewGroup container,
                                           Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            view = inflater.Inflate(Resource.Layout.boards_view_with_swiperefresh, container, false);
            feedbackButton = view.FindViewById<Android.Support.Design.Widget.FloatingActionButton>(Resource.Id.fbutton);
            feedbackButton.Click += FeedbackButton_Click;

            srLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.myswiperefreshlayout);
            srLayout.SetColorSchemeResources(Resource.Color.gb_lime, Resource.Color.gb_blue, Resource.Color.gb_orange, Resource.Color.gb_magenta);
            // A pull with no connection shows a toast and stops the spinner at once. Otherwise the
            // pull starts SyncService tagged with src "user". The spinner then stays on until some
            // later SetRefreshIndicator(false) call.
            srLayout.Refresh += delegate (object s, EventArgs evargs)
            {
                // A connection type of 0 is handled as no connection.
                if (SeldeMex.Global.GetInternetConnectionType() == 0)
                {
                    Toast.MakeText(Activity, "No Internet.", ToastLength.Short).Show();
                    SetRefreshIndicator(false);
                    return;
                }
                Intent intnt = new Intent(Activity, typeof(SyncService));
                intnt.PutExtra("src", "user");
                MainApp.INST.InitService(intnt);
            };

            listView = view.FindViewById<ListView>(Resource.Id.lvBoards);
            // Gives the rows a light grey divider, one pixel high.
            listView.Divider = new ColorDrawable(Android.Graphics.Color.Rgb(225, 225, 225));
            listView.DividerHeight = 1;

            listAdapter = new HomeListAdapter(HomeActivity, Android.App.Application.Context);
            listView.Adapter = listAdapter;

            // Each row carries its board key in the lookup1 text view and its unread count in
            // tvUnreadCount. Both are passed on as strings. SingleTop reuses a BoardPosts activity
            // that is already on top of the stack rather than stacking another copy.
            listView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
            {
                TextView t = e.View.FindViewById<TextView>(Resource.Id.lookup1);
                string boardId = t.Text;
                t = e.View.FindViewById<TextView>(Resource.Id.tvUnreadCount);
                string unreadCount = t.Text;

                Intent intnt = new Intent(HomeActivity, typeof(BoardPosts));
                intnt.AddFlags(ActivityFlags.SingleTop);
                intnt.PutExtra("boardId", boardId);
                intnt.PutExtra("unreadCount", unreadCount);
                StartActivity(intnt);
            };

            // After this call, a long press on a row goes through OnCreateContextMenu and then
            // OnContextItemSelected.
            RegisterForContextMenu(listView);

            svInfo = view.FindViewById<InfoCanvasView>(Resource.Id.infoscroll);
            uill = new UILayoutListener(this);
            // The listener runs on every global layout pass of the info canvas, so the arrow is
            // redrawn each time the layout changes.
            svInfo.ViewTreeObserver.AddOnGlobalLayoutListener(uill);
            return view;
        }

        /// <summary>
        /// Both paths are cleared on every call, so they stay empty unless the list is empty and
        /// the host reports a new-board x above 0. The curve runs from the centre of the icon up to
        /// the point (newBoardX, 15dp), and its control point sits three quarters of the way down
        /// from the top. For example, with the icon centre at y=400, the control point is at y =
        /// 400/4*3 = 300.
        /// </summary>
        public void OnInfoGraphicsReady()
        {
            svInfo.InfoPath.Reset();
            svInfo.InfoArrow.Reset();
            if (listAdapter.Count == 0) // return path to info canvas if board list is empty
            {
                float newBoardX = HomeActivity.GetNewBoardX();
                if (newBoardX > 0)
                {
                    try
                    {
                        // iCon center
                        LinearLayout llIcon = svInfo.FindViewById<LinearLayout>(Resource.Id.ivBoardIcon);
                        // At density 2, iconT is 30px and minorSide is 10px.
                        int iconT = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 15, Resources.DisplayMetrics);
                        int minorSide = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Resources.DisplayMetrics);

                        float startX = llIcon.Left + llIcon.Width / 2;
                        float startY = llIcon.Top + llIcon.Height / 2;
                        float arrowX = newBoardX;
                        float arrowY = iconT;

                        // Draws only when the icon centre lies below the arrow tip height.
                        // Otherwise both paths stay empty.
                        if (startY > arrowY)
                        {
                            svInfo.InfoPath.MoveTo(startX, startY);
                            svInfo.InfoPath.QuadTo(arrowX, startY / 4 * 3, arrowX, arrowY);

                            // Arrowhead worked out for iconT=30 and minorSide=10: it goes from
                            // (x,0) to (x-20,45), to (x,30), to (x+20,45) and back to (x,0). The
                            // result is an upward-pointing head with a notch at its base.
                            svInfo.InfoArrow.MoveTo(arrowX, 0);
                            svInfo.InfoArrow.LineTo(arrowX - iconT + minorSide, (int)(iconT * 1.5)); // Center sidetrip : adjusting the length of the arrow hat
                            svInfo.InfoArrow.LineTo(arrowX, iconT);
                            svInfo.InfoArrow.LineTo(arrowX + iconT - minorSide, (int)(iconT * 1.5)); // Center sidetrip : adjusting the length of the arrow hat
                            svInfo.InfoArrow.LineTo(arrowX, 0);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // Resume always reloads without a filter, so any search text is dropped and the
            // empty-state check runs in non-search mode.
            UpdateBoards(string.Empty);

            // Restores the spinner from the app-wide sync flag. SetRefreshIndicator still keeps
            // the spinner hidden if the list has no rows.
            if (MainApp.INST.IsSyncCallInProgress)
                SetRefreshIndicator(true);
            else
                SetRefreshIndicator(false);

            SetFeedbackButton(HomeActivity.FeedbackButtonState);
        }

        public override void OnDestroyView()
        {
            // The global layout listener holds this fragment, so it is detached here, while the
            // view is still attached and hands out the observer it was added to, to stop
            // callbacks after the view is destroyed.
            svInfo.ViewTreeObserver.RemoveGlobalOnLayoutListener(uill);
            base.OnDestroyView();
        }

        /// <summary>
        /// The adapter applies both the tab filter and the search text. listAdapter is null before
        /// OnCreateView; in that case only the empty-state check runs, and it returns at once
        /// because view is also null.
        /// </summary>
        public void UpdateBoards(string searchText)
        {
            if (listAdapter != null)
            {
                listAdapter.UpdateBoardList(searchTab, searchText);
                listView.RefreshDrawableState();
            }

            // Non-empty search text counts as a search, which hides the help canvas and the
            // per-tab empty messages.
            bool isForSearch = !string.IsNullOrEmpty(searchText);
            CheckNoBoardCondition(isForSearch);
        }

        /// <summary>
        /// Empty-state views are shown only after the adapter has loaded at least once and has no
        /// rows, so they do not flash on screen before the first load. All tab: the help canvas
        /// only, and only when not searching. Owned and follow tabs: the empty-boards label plus a
        /// tab-specific message. Poster tab: the message only. In every other case all three views
        /// are hidden.
        /// </summary>
        void CheckNoBoardCondition(bool isForSearch = false)
        {
            if (view != null)
            {
                HomeListAdapter adapter = (listView.Adapter as HomeListAdapter);
                if (adapter.IsDataLoadedAtLeastOnce && listView.Adapter.Count == 0)
                {
                    TextView tvEmptyBoards = view.FindViewById<TextView>(Resource.Id.tvEmptyBoards);
                    TextView tvEmptyMessage = view.FindViewById<TextView>(Resource.Id.tvEmptyMessage);
                    ScrollView svHelpInfo = view.FindViewById<ScrollView>(Resource.Id.infoscroll);
                    switch (searchTab)
                    {
                        case SEARCH_ALL_TAB:
                            tvEmptyBoards.Visibility = ViewStates.Gone;
                            tvEmptyMessage.Visibility = ViewStates.Gone;
                            if (!isForSearch)
                                svHelpInfo.Visibility = ViewStates.Visible;
                            else
                                svHelpInfo.Visibility = ViewStates.Gone;
                            break;
                        case SEARCH_OWNED_TAB:
                            tvEmptyBoards.Visibility = ViewStates.Visible;
                            svHelpInfo.Visibility = ViewStates.Gone;
                            if (!isForSearch)
                            {
                                tvEmptyMessage.Text = Resources.GetString(Resource.String.emptyOwningBoardList);
                                tvEmptyMessage.Visibility = ViewStates.Visible;
                            }
                            else
                                tvEmptyMessage.Visibility = ViewStates.Gone;
                            break;
                        case SEARCH_POSTER_TAB:
                            tvEmptyBoards.Visibility = ViewStates.Gone;
                            svHelpInfo.Visibility = ViewStates.Gone;
                            if (!isForSearch)
                            {
                                tvEmptyMessage.Text = Resources.GetString(Resource.String.emptyPostingBoardList);
                                tvEmptyMessage.Visibility = ViewStates.Visible;
                            }
                            else
                                tvEmptyMessage.Visibility = ViewStates.Gone;
                            break;
                        case SEARCH_FOLLOWER_TAB:
                            tvEmptyBoards.Visibility = ViewStates.Visible;
                            svHelpInfo.Visibility = ViewStates.Gone;
                            if (!isForSearch)
                            {
                                tvEmptyMessage.Text = Resources.GetString(Resource.String.emptyFollowingBoardList);
                                tvEmptyMessage.Visibility = ViewStates.Visible;
                            }
                            else
                                tvEmptyMessage.Visibility = ViewStates.Gone;
                            break;
                    }

                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.tvEmptyBoards).Visibility = ViewStates.Gone;
                    view.FindViewById<TextView>(Resource.Id.tvEmptyMessage).Visibility = ViewStates.Gone;
                    view.FindViewById<ScrollView>(Resource.Id.infoscroll).Visibility = ViewStates.Gone;
                }
                // Runs on every pass that has a view, whatever the row count, so the host can
                // update its search menu.
                HomeActivity.SetSearchMenuState();
            }
        }

        /// <summary>
        /// Removes the row by key and then rechecks the empty state as a non-search. On the All
        /// tab, removing the last board brings back the help canvas.
        /// </summary>
        public void RemoveBoard(string boardId)
        {
            if (listAdapter != null)
            {
                listAdapter.RemoveBoard(boardId);
                listAdapter.NotifyDataSetChanged();
                listView.RefreshDrawableState();
            }
            CheckNoBoardCondition();
        }

        /// <summary>
        /// Searches linearly for the row whose Key matches. The thumbnail is set only on a row view
        /// that is currently on screen; nothing happens if the key is absent or its row is scrolled
        /// out of view.
        /// </summary>
        public void UpdateProfilePicture(string boardId)
        {
            if (listAdapter != null)
            {
                int itemCount = listAdapter.Count, itemIndex = -1;
                for (int i = 0; i < itemCount; i++)
                {
                    BoardQuickDetail boardInfo = listAdapter[i];
                    if (boardInfo.Key == boardId)
                    {
                        itemIndex = i;
                        break;
                    }
                }
                if (itemIndex != -1)
                {
                    View vItem = GetViewFromItemPosition(itemIndex);
                    if (vItem != null)
                        listAdapter.SetProfileThumbnailImage(vItem, boardId);
                }
            }
        }

        /// <summary>
        /// The spinner is shown only when the list has rows. With an empty list, even a sync that
        /// is in progress leaves it hidden.
        /// </summary>
        public void SetRefreshIndicator(bool state)
        {
            if (state && listAdapter.Count > 0)
                srLayout.Refreshing = true;
            else
                srLayout.Refreshing = false;
        }

        public void SetFeedbackButton(bool state)
        {
            feedbackButton.Visibility = (state) ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Does nothing if a row with this key is already listed. Otherwise it reads one row from
        /// the local Board table, binding the key as the query parameter. An ID of 0 is treated as
        /// no matching row, and then nothing is inserted.
        /// </summary>
        public void AddBoard(string boardId)
        {
            if (listAdapter != null)
            {
                int itemCount = listAdapter.Count, itemIndex = -1;
                for (int i = 0; i < itemCount; i++)
                {
                    BoardQuickDetail boardInfo = listAdapter[i];
                    if (boardInfo.Key == boardId)
                    {
                        itemIndex = i;
                        break;
                    }
                }
                if (itemIndex == -1)
                {
                    BoardQuickDetail newBoard = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock).QueryRecord<BoardQuickDetail>("select ID, Key, Type, Dn, UnreadCount, LastPostAt, LastPostExcerpt, LastPostQuickDetailId from Board where Key = ?", boardId);
                    if (newBoard.ID != 0)
                    {
                        listAdapter.InsertBoard(newBoard);
                        listAdapter.NotifyDataSetChanged();
                        listView.RefreshDrawableState();
                    }
                    // Runs whether or not a row was inserted, so the empty-state views follow the
                    // current adapter count.
                    CheckNoBoardCondition();
                }
            }
        }

        /// <summary>
        /// This doesn't add new board to current home list. Update info for the passed one passed if it already exists in current home list.
        /// Passed item needs to move to first row of home list nonetheless it's icon, name or type is changed, or newly created or reactivated.
        /// </summary>
        /// <param name="boardId"></param>
        public void UpdateQuickDetail(string boardId)
        {
            if (listAdapter != null)
            {
                int itemCount = listAdapter.Count, itemIndex = -1;
                for (int i = 0; i < itemCount; i++)
                {
                    BoardQuickDetail boardInfo = listAdapter[i];
                    if (boardInfo.Key == boardId)
                    {
                        itemIndex = i;
                        break;
                    }
                }
                if (itemIndex != -1) // if board for passed key does exist
                {
                    // Only rows already listed are refreshed. Key is the match and ID is not
                    // copied; the six display fields are overwritten from the database row.
                    BoardQuickDetail newBoard = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock).QueryRecord<BoardQuickDetail>("select ID, Key, Type, Dn, UnreadCount, LastPostAt, LastPostExcerpt, LastPostQuickDetailId from Board where Key = ?", boardId);
                    if (newBoard.ID != 0) // if board does exist on local db
                    {
                        listAdapter[itemIndex].Dn = newBoard.Dn;
                        listAdapter[itemIndex].LatestPostDatetime = newBoard.LatestPostDatetime;
                        listAdapter[itemIndex].LatestPostLine = newBoard.LatestPostLine;
                        listAdapter[itemIndex].TotalUnread = newBoard.TotalUnread;
                        listAdapter[itemIndex].Type = newBoard.Type;
                        listAdapter[itemIndex].LatestPostId = newBoard.LatestPostId;

                        // Targets the first earlier row whose LatestPostId is smaller than the
                        // updated one. If there is no such row, the target falls back to 0.
                        // Example: ids [50, 40, 30] with index 2 updated to 45 gives a target of
                        // 1. Example: ids [90, 80] with index 2 updated to 60 gives a target of 0.
                        // A row already at index 0 is reloaded in place.
                        int targetIndex = 0;
                        for (int i = 0; i < itemIndex; i++)
                        {
                            BoardQuickDetail boardInfo = listAdapter[i];
                            if (boardInfo.LatestPostId < listAdapter[itemIndex].LatestPostId)
                            {
                                targetIndex = i;
                                break;
                            }
                        }
                        if (targetIndex != itemIndex) // The board info item needs relocation according to its LatestPostDatetime order.
                        {
                            // The adapter is data source driven. Without relocating the item, the listview ordering won't show correct result after notification for item change.
                            listAdapter.RelocateItem(itemIndex, targetIndex);
                            listAdapter.NotifyDataSetChanged();
                            listView.RefreshDrawableState();
                        }
                        else // If the changed board info item doesn't need relocation, its corresponding view can be loaded directly.
                        {
                            View vItem = GetViewFromItemPosition(itemIndex); // will return null if item is off screen
                            if (vItem != null)
                                listAdapter.LoadView(vItem, itemIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same value as BoardCount, and it also needs OnCreateView to have run.
        /// </summary>
        public int GetItemCount()
        {
            return listAdapter.Count;
        }

        /* Gets called when any part of a ListView item is longpressed on, including buttons.
         To prevent this when clicking on button only, setLongClickable(false)
         see http://stackoverflow.com/questions/4008820/why-does-onitllongclick-trigger-when-a-button-is-clicked-in-a-list-item
         set button's longclickable to false
         */
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            base.OnCreateContextMenu(menu, v, menuInfo);
            // The menu is inflated with the host activity's inflater and then trimmed by role.
            HomeActivity.MenuInflater.Inflate(Resource.Menu.home_ctxmenu, menu);

            // The cast holds because the menu was registered on a ListView, which supplies an
            // AdapterContextMenuInfo.
            AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo)menuInfo;

            TextView tvContCode = info.TargetView.FindViewById<TextView>(Resource.Id.textBoardRole);
            // The row must hold an integer role in textBoardRole, or int.Parse throws. The board
            // type comes from that view's Tag.
            int Role = int.Parse(tvContCode.Text);
            string boardType = (string)tvContCode.Tag;

            // Role 1 hides unfollow and delete-cache, and shows add-members only for type "pr".
            // Roles 2 and 3 hide delete-following, delete-cache and add-members. Any other role
            // hides delete-following, QR code, add-members and delete-cache.
            if (Role == 1) // If Owner
            {
                menu.FindItem(Resource.Id.mnuUnfollow).SetVisible(false);
                menu.FindItem(Resource.Id.mnuDeleteCache).SetVisible(false);
                if (boardType != "pr")
                    menu.FindItem(Resource.Id.mnuAddMembers).SetVisible(false);
            }
            else if (Role == 2 || Role == 3) // If Follower
            {
                menu.FindItem(Resource.Id.mnuDeleteFollowing).SetVisible(false);
                menu.FindItem(Resource.Id.mnuDeleteCache).SetVisible(false);
                menu.FindItem(Resource.Id.mnuAddMembers).SetVisible(false);
            }
            else // OH NO ! did I mess up??
            {
                menu.FindItem(Resource.Id.mnuDeleteFollowing).SetVisible(false);
                menu.FindItem(Resource.Id.mnuShowQRCode).SetVisible(false);
                menu.FindItem(Resource.Id.mnuAddMembers).SetVisible(false);
                menu.FindItem(Resource.Id.mnuDeleteCache).SetVisible(false);

            }

            TextView tvNotification = info.TargetView.FindViewById<TextView>(Resource.Id.tvNotificationState);
            // Delete-board is shown only when the row's notification-state view is visible and the
            // role is not 4.
            if (tvNotification.Visibility != ViewStates.Visible || Role == 4)
            {
                menu.FindItem(Resource.Id.mnuDeleteBoard).SetVisible(false);
            }

        }

        /// <summary>
        /// The board key comes from the same hidden lookup1 view used by the row click. The method
        /// returns true for every item, so each selection is reported as handled.
        /// </summary>
        public override bool OnContextItemSelected(IMenuItem item)
        {

            AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;

            TextView tv = info.TargetView.FindViewById<TextView> (Resource.Id.lookup1);
            string boardId = tv.Text;

            switch (item.ItemId)
            {
                case Resource.Id.mnuViewMembers:
                    {
                        Intent intnt = new Intent(HomeActivity, typeof(BoardProfile));
                        intnt.PutExtra("boardId", boardId);
                        StartActivity(intnt);
                        break;
                    }
                case Resource.Id.mnuDeleteBoard:
                    {
                        TextView tvDn = info.TargetView.FindViewById<TextView>(Resource.Id.tvBoardName);
                        string dn = tvDn.Text;

                        string prompt = "Delete all posts of '" + dn + "'?";
                        SimpleAlertDialog dlg = new SimpleAlertDialog(HomeActivity, -1, prompt);
                        // The progress indicator is stored in the host's shared opi field. The
                        // null check lets the handler skip the cancel when opi has already been
                        // cleared.
                        dlg.SetPositiveButton("Delete", async (object sender, Android.Content.DialogClickEventArgs e) =>
                        {
                            HomeActivity.opi = new OptionalProgressIndicator(HomeActivity);
                            HomeActivity.opi.Show("Deleting...");

                            // DeletePosts runs on a worker thread. The await then resumes in the
                            // UI context, so the indicator is dismissed on the UI thread.
                            await Task.Run(() =>
                            {
                                Global.DeletePosts(HomeActivity.Application.BaseContext, boardId);
                            });
                            if(HomeActivity.opi != null)
                            { 
                                HomeActivity.opi.Cancel();
                                HomeActivity.opi = null;
                            }
                        }
                        );
                        dlg.SetNegativeButton("Cancel", (object sender, Android.Content.DialogClickEventArgs e) => { });
                        dlg.Display ();
                        break;
                    }
                case Resource.Id.mnuUnfollow:
                    {
                        TextView tvContCode = info.TargetView.FindViewById<TextView>(Resource.Id.textBoardRole);
                        int Role = int.Parse(tvContCode.Text);
                        // Role 2 only gets a notice that unfollowing is not possible. Every other
                        // role is asked to confirm, and the confirmation starts AppService with
                        // the board key and name. The progress indicator is left showing here.
                        if (Role == 2)
                        {
                            SimpleAlertDialog dlg1 = new SimpleAlertDialog(HomeActivity, -1, Resource.String.noUnfollowingContributors);
                            dlg1.SetPositiveButton("Ok", (object sender, Android.Content.DialogClickEventArgs e) => { });
                            dlg1.Display();
                        }
                        else
                        {
                            TextView tvDn = info.TargetView.FindViewById<TextView>(Resource.Id.tvBoardName);
                            string dn = tvDn.Text;

                            string prompt = "Unfollow " + dn + "?";
                            SimpleAlertDialog dlg = new SimpleAlertDialog(HomeActivity, -1, prompt);
                            dlg.SetPositiveButton("Unfollow", (object sender, Android.Content.DialogClickEventArgs e) =>
                            {
                                HomeActivity.opi = new OptionalProgressIndicator(HomeActivity);
                                HomeActivity.opi.Show("Unfollowing...");

                                TextView tv0 = info.TargetView.FindViewById<TextView>(Resource.Id.tvBoardName);
                                string dn0 = tv0.Text;

                                Intent intnt = new Intent(HomeActivity, typeof(AppService));
                                intnt.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(5886));
                                intnt.PutExtra(StringTable.Get(722), boardId);
                                intnt.PutExtra(StringTable.Get(786), dn0);

                                MainApp.INST.InitService(intnt);
                            }
                            );
                            dlg.SetNegativeButton("Cancel", (object sender, Android.Content.DialogClickEventArgs e) => { });
                            dlg.Display();
                        }
                        break;
                    }
                case Resource.Id.mnuDeleteFollowing:
                    {
                        SimpleAlertDialog dlg = new SimpleAlertDialog(HomeActivity, "Delete board?", Resource.String.deleteFollowingWarningDetail);
                        dlg.SetPromptIcon(Resource.Drawable.warning);
                        // Confirming takes the record GetItem returns for key "operation" and
                        // marks it as type 1 for this board. The app logs out only when SaveItem
                        // returns 1; any other result shows a toast and keeps the session.
                        dlg.SetPositiveButton("Relogin", (object sender, Android.Content.DialogClickEventArgs e) =>
                        {
                            DAL dhand = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
                            CriticalOp op = dhand.GetItem<CriticalOp>("operation");
                            op.Key = "operation";
                            op.Type = 1;
                            op.BoardId = boardId;
                            int result = dhand.SaveItem<CriticalOp>(op);
                            if (result == 1)
                            {
                                Global.Logout(Activity);
                            }
                            else
                            {
                                Toast.MakeText(Activity, "Operation failed.", ToastLength.Short).Show();
                            }
                        }
                        );
                        dlg.SetNegativeButton("Cancel", (object sender, Android.Content.DialogClickEventArgs e) => { });
                        dlg.Display();
                        break;
                    }
                case Resource.Id.mnuEditBoard:
                    {
                        TextView tvDn = info.TargetView.FindViewById<TextView>(Resource.Id.tvBoardName);
                        string dn = tvDn.Text;

                        Intent intnt = new Intent(HomeActivity, typeof(OwnerPreferences));
                        intnt.PutExtra("boardId", boardId);
                        intnt.PutExtra("boardDn", dn);
                        StartActivity(intnt);
                        break;
                    }
                case Resource.Id.mnuDeleteCache:
                    {
                        // There is no confirmation dialog here. The progress indicator is shown
                        // and AppService is started straight away with the delete command and the
                        // board key.
                        HomeActivity.opi = new OptionalProgressIndicator(HomeActivity);
                        HomeActivity.opi.Show("Deleting board from device...");

                        Intent intnt = new Intent(HomeActivity, typeof(AppService));
                        intnt.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(1492));
                        intnt.PutExtra(StringTable.Get(722), boardId);

                        MainApp.INST.InitService(intnt);
                        break;
                    }
                case Resource.Id.mnuShowQRCode:
                    {
                        TextView tvDn = info.TargetView.FindViewById<TextView>(Resource.Id.tvBoardName);
                        string dn = tvDn.Text;

                        // The QR image is created under the board profile images folder if it is
                        // missing. The viewer is opened only when that call returns true, and its
                        // path is built as boardId + "-qrc.png" in that folder.
                        if (SeldeMex.Imaging.CreateBoardQRCodeIfNotExist(boardId, dn, MainApp.INST.SPBoardProfileImagesPath))
                        {
                            Intent intnt = new Intent(Activity, typeof(ImageViewer));
                            intnt.PutExtra("title", dn);
                            intnt.PutExtra("imgPath", System.IO.Path.Combine(MainApp.INST.SPBoardProfileImagesPath, boardId + "-qrc.png"));
                            // ClearWhenTaskReset removes the viewer from the task when the task is
                            // reset.
                            intnt.AddFlags(ActivityFlags.ClearWhenTaskReset);
                            StartActivity(intnt);
                        }
                        else
                        {
                            Toast.MakeText(Activity, "Failed to create QR code image.", ToastLength.Short).Show();
                        }
                        break;
                    }
                case Resource.Id.mnuAddMembers:
                    {
                        TextView tvDn = info.TargetView.FindViewById<TextView>(Resource.Id.tvBoardName);
                        string dn = tvDn.Text;

                        Intent intnt = new Intent(Activity, typeof(AddMemebers));
                        intnt.PutExtra("boardId", boardId);
                        intnt.PutExtra("dn", dn);
                        StartActivity(intnt);
                        break;
                    }
            }
            return true;
        }

        // Given the item position, return the corresponding view if visible
        View GetViewFromItemPosition(int position)
        {
            // Get our first position to determine where to start from
            int firstPosition = listView.FirstVisiblePosition - listView.HeaderViewsCount;

            // Check if there is a View to display
            position = position - firstPosition;
            // Example: first visible row 10 with no headers. Position 12 maps to child 2; position
            // 8 maps to -2 and returns null.
            if (position >= 0 && position < listView.ChildCount)
            {
                // Simply return View from the desired position
                return listView.GetChildAt(position);
            }

            // Nothing to return
            return null;
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object so the Android view tree observer can hold it. It forwards
    /// each layout pass to the fragment it was built with.
    /// </summary>
    class UILayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        readonly BoardListFragment frag = null;

        public UILayoutListener(BoardListFragment f)
        {
            frag = f;
        }

        public void OnGlobalLayout()
        {
            frag.OnInfoGraphicsReady();
        }
    }

    public class AllBoardListFragment : BoardListFragment
    {
        public AllBoardListFragment()
        {
            searchTab = SEARCH_ALL_TAB;
        }

        /// <summary>
        /// base.OnAttach must run first, because it sets HomeActivity, which the next line writes
        /// through.
        /// </summary>
        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            HomeActivity.FragAllTab = this;
        }
    }

    /// <summary>
    /// The pager asks GetItem for positions and gets back the stored fragment instances; none are
    /// created on demand. Changes to the list reach the pager only after NotifyDataSetChanged,
    /// which these methods do not call.
    /// </summary>
    public class HomePagerAdapter : Android.Support.V4.App.FragmentStatePagerAdapter
    {
        List<SupportFragment> fragementList = new List<SupportFragment>();

        public HomePagerAdapter(SupportFragmentManager fm)
     : base(fm)
        {
        }

        public override int Count
        {
            get { return fragementList.Count; }
        }

        public override SupportFragment GetItem(int position)
        {
            return fragementList[position];
        }

        public void AddFragment(BoardListFragment fragment)
        {
            fragementList.Add(fragment);
        }

        public void RemoveFragment(BoardListFragment fragment)
        {
            fragementList.Remove(fragment);
        }

        public void RemoveAllFragments()
        {
            fragementList.Clear();
        }
    }

    public class HomeViewPageListenerForActionBar : ViewPager.SimpleOnPageChangeListener
    {
        readonly Android.Support.V7.App.ActionBar actionBar;

        public HomeViewPageListenerForActionBar(Android.Support.V7.App.ActionBar bar, Activity act)
        {
            actionBar = bar;
        }

        /// <summary>
        /// Keeps the action bar's navigation selection in step with the page the user swiped to,
        /// matching them by index.
        /// </summary>
        public override void OnPageSelected(int position)
        {
            actionBar.SetSelectedNavigationItem(position);
        }
    }

    public class OwnBoardListFragment : BoardListFragment
    {
        public OwnBoardListFragment()
        {
            searchTab = SEARCH_OWNED_TAB;
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            HomeActivity.FragOwnTab = this;
        }
    }

    public class PostBoardListFragment : BoardListFragment
    {
        public PostBoardListFragment()
        {
            searchTab = SEARCH_POSTER_TAB;
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            HomeActivity.FragPostTab = this;
        }
    }

    public class FollowBoardListFragment : BoardListFragment
    {
        public FollowBoardListFragment()
        {
            searchTab = SEARCH_FOLLOWER_TAB;
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            HomeActivity.FragFollowTab = this;
        }
    }

    /// <summary>
    /// The host activity must implement FileSelector, because clicks and refreshes cast Activity to
    /// it.
    /// </summary>
    public class FilePickerFragment : SupportListFragment
    {
        /// <summary>
        /// Starting folder. OnResume falls back to "/" when it does not exist.
        /// </summary>
        string defaultInitialDirectory = "/storage";
        /// <summary>
        /// Saved in OnSaveInstanceState and restored in OnCreate, so browsing resumes in the same
        /// folder after the fragment is recreated.
        /// </summary>
        string selectedDirectory = string.Empty;

        FileListAdapter adapter;


        /// <summary>
        /// Only the path is restored here. The listing itself is built in OnResume.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            adapter = new FileListAdapter(Activity);
            ListAdapter = adapter;
            if (savedInstanceState != null)
            {
                selectedDirectory = savedInstanceState.GetString("selectedDirectory");
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString("selectedDirectory", this.selectedDirectory);
        }

        public override void OnResume()
        {
            base.OnResume();
            if (!System.IO.Directory.Exists(this.defaultInitialDirectory))
            {
                this.defaultInitialDirectory = "/";
            }
            // A restored folder takes precedence over the default.
            if (string.IsNullOrEmpty(this.selectedDirectory))
            {
                this.selectedDirectory = defaultInitialDirectory;
            }
            RefreshFilesList(this.selectedDirectory);
        }

        /// <summary>
        /// A directory opens in place; a file is handed to the host.
        /// </summary>
        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            FileInfoHolder fileInfo = adapter.GetFileInfo(position);
            if (fileInfo.IsDir)
            {
                RefreshFilesList(fileInfo.Path);
            }
            else
            {
                ((FileSelector)Activity).OnFileSelected(fileInfo.Path);
            }
        }

        /// <summary>
        /// Lists non-hidden entries in the order the file system returns them. Directories are
        /// always kept; files are kept only when they have an extension. The extension is stored
        /// upper-cased, without its dot and cut to four characters. Examples: "photo.jpeg" gives
        /// "JPEG", "data.backup" gives "BACK" and "archive.tar.gz" gives "GZ"; "README" has no
        /// extension and is skipped.
        /// </summary>
        private void RefreshFilesList(string directory)
        {
            List<FileInfoHolder> holderList = new List<FileInfoHolder>();

            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            try
            {
                foreach (var fsInfoItem in dirInfo.GetFileSystemInfos())
                {
                    if (IsFileItemVisible(fsInfoItem))
                    {
                        FileInfoHolder infoHolder = new FileInfoHolder();
                        infoHolder.Name = fsInfoItem.Name;
                        infoHolder.Path = fsInfoItem.FullName;
                        infoHolder.IsDir = IsDirectory(fsInfoItem);
                        if (!infoHolder.IsDir)
                        {
                            var fileInfo = new System.IO.FileInfo(fsInfoItem.FullName);
                            infoHolder.Size = fileInfo.Length;
                            infoHolder.Extension = System.IO.Path.GetExtension(fsInfoItem.FullName);
                            if (!string.IsNullOrEmpty(infoHolder.Extension))
                                infoHolder.Extension = infoHolder.Extension.Substring(1).ToUpper();
                            if (infoHolder.Extension.Length > 4)
                                infoHolder.Extension = infoHolder.Extension.Substring(0, 4);
                        }
                        if (infoHolder.IsDir)
                            holderList.Add(infoHolder);
                        else
                        {
                            if (!string.IsNullOrEmpty(infoHolder.Extension))
                                holderList.Add(infoHolder);
                        }
                    }
                }
                // Updated only after enumeration succeeds. If it fails, the previous listing and
                // folder stay and a toast is shown.
                selectedDirectory = directory;
                adapter.AddDirectoryContent(holderList);
                ((FileSelector)Activity).SetPath(directory);
                ListView.RefreshDrawableState();
            }
            catch (Exception)
            {
                Toast.MakeText(Activity, "Couldn't access the folder.", ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Returns false at the starting folder or when the path has no slash. Otherwise it drops
        /// the last path segment. Examples: "/storage/emulated" goes to "/storage", and "/storage"
        /// goes to "/", since the slash is at index 0.
        /// </summary>
        public bool GoBack()
        {
            if (selectedDirectory == defaultInitialDirectory)
                return false;
            int lastSlashPos = selectedDirectory.LastIndexOf('/');
            if (lastSlashPos == -1)
                return false;
            string directoryGoBackTo;
            if (lastSlashPos == 0)
                directoryGoBackTo = "/";
            else
                directoryGoBackTo = selectedDirectory.Substring(0, lastSlashPos);

            RefreshFilesList(directoryGoBackTo);
            return true;
        }

        /// <summary>
        /// An entry that is null or missing counts as not a directory. Otherwise the answer is the
        /// Directory bit of its attributes.
        /// </summary>
        public bool IsDirectory(FileSystemInfo fsi)
        {
            if (fsi == null || !fsi.Exists)
                return false;

            if ((fsi.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                return true;
            else
                return false;
        }

        /// <summary>
        /// A null or missing entry is neither a file nor a directory. Any existing entry that is
        /// not a directory counts as a file.
        /// </summary>
        public bool IsFile(FileSystemInfo fsi)
        {
            if (fsi == null || !fsi.Exists)
                return false;

            if (!IsDirectory(fsi))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Null, missing and Hidden-flagged entries are excluded from the listing.
        /// </summary>
        public bool IsFileItemVisible(FileSystemInfo fsi)
        {
            if (fsi == null || !fsi.Exists)
                return false;

            if ((fsi.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                return false;
            else
                return true;
        }
    }
}
