using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using SeldeMex;

namespace net.syronix.globalboard
{
    /// <summary>
    /// One board's posts, oldest first, with a composer for text and file posts on the boards the
    /// user may post to. Opened from a board row and from the new-post notification.
    /// </summary>
    [Activity(Label = "Board posts", Theme = "@style/Theme.AppTheme", Icon = "@drawable/ic_launcher", ParentActivity = typeof(HomeTab), LaunchMode = LaunchMode.SingleTop)]
    public class BoardPosts : AppCompatActivity, View.IOnClickListener, View.IOnLongClickListener, SeekBar.IOnSeekBarChangeListener
    {
        /// <summary>
        /// This request code for FileSelector is checked again in OnActivityResult.
        /// </summary>
        const int RequestFile = 1;

        DAL dal;
        string boardId;
        Board board;
        ListView listView;
        BoardListAdapter adapter;
        EditText etPost;
        AppServiceBroadcastReceiver bcReceiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.board_posts);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            dal = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);

            listView = FindViewById<ListView>(Resource.Id.lvPosts);
            listView.ItemClick += (sender, e) =>
            {
                // A row with ID -1 is not a stored post. Tapping it reloads the list with the
                // extra flag set.
                if (adapter[e.Position].ID == -1)
                    adapter.UpdatePostList(dal, boardId, board.Type, 0, true);
            };
            etPost = FindViewById<EditText>(Resource.Id.etPost);
            FindViewById<Button>(Resource.Id.btnSend).Click += (sender, e) => SendText();
            FindViewById<ImageButton>(Resource.Id.btnAttach).Click += (sender, e) => StartActivityForResult(new Intent(this, typeof(FileSelector)), RequestFile);

            OpenBoard(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // With SingleTop, opening another board reuses this screen. Replacing Intent makes
            // later reads see the new board.
            Intent = intent;
            OpenBoard(intent);
        }

        void OpenBoard(Intent intent)
        {
            boardId = intent.GetStringExtra("boardId");
            int unreadCount;
            // A missing or non-numeric count parses to 0.
            int.TryParse(intent.GetStringExtra("unreadCount"), out unreadCount);
            if (intent.GetStringExtra("src") == "notification")
                MainApp.INST.IsNewPostNotificationExist = false;

            board = dal.GetItem<Board>(boardId);
            SupportActionBar.Title = board.Dn;
            // The same boards BoardSelectorListAdapter offers: the user's own.
            FindViewById(Resource.Id.llComposer).Visibility = board.Type == 1 || board.Type == 2 ? ViewStates.Visible : ViewStates.Gone;

            // A new adapter is made per board, so the previous board's selection is dropped.
            adapter = new BoardListAdapter(this, boardId, MainApp.INST.LoggedInUserId, dal);
            listView.Adapter = adapter;
            adapter.UpdatePostList(dal, boardId, board.Type, unreadCount);
            SeldeMex.Global.ResetBoardUnreadCount(boardId, dal);
        }

        void Refresh()
        {
            adapter.UpdatePostList(dal, boardId, board.Type, 0);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The receiver lives from OnStart to OnStop, so broadcasts refresh the list only while
            // the screen is visible.
            bcReceiver = new AppServiceBroadcastReceiver(OnBroadcastReceived, this);
            IntentFilter filter = new IntentFilter("Global");
            filter.AddAction(MainApp.INST.TEXT_POST_RECEIVED);
            filter.AddAction(MainApp.INST.BROADCAST_REFRESH_POSTS);
            filter.AddAction("gbPostRatingCalCompleted");
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(bcReceiver, filter);
        }

        protected override void OnResume()
        {
            base.OnResume();
            Global.LogoutIfSessionIsExpired(this);
            (Application as MainApp).ActivityBoardPosts = this;
            // Refreshing on every resume picks up posts stored while the screen was away.
            Refresh();
        }

        protected override void OnPause()
        {
            (Application as MainApp).ActivityBoardPosts = null;
            base.OnPause();
        }

        protected override void OnStop()
        {
            base.OnStop();
            bcReceiver.Unregister();
            bcReceiver = null;
        }

        /// <summary>
        /// Posts received on this board and ratings closed by the sync service show at once.
        /// </summary>
        bool OnBroadcastReceived(string action, int code, Intent intent)
        {
            // Rating broadcasts carry the board under "boardId"; the others carry it under
            // Global.ExtraKey.
            string key = action == "gbPostRatingCalCompleted" ? intent.GetStringExtra("boardId") : intent.GetStringExtra(SeldeMex.Global.ExtraKey);
            if (key != boardId)
                return true;
            Refresh();
            return false;
        }

        /// <summary>
        /// A post's transfer moved on (MainApp hands the services' progress here).
        /// </summary>
        public void OnPostProgress(string postId, string postBoardId, int percentageCompleted)
        {
            // Progress on other boards is ignored. The list re-reads the post rather than using
            // the percentage.
            if (postBoardId == boardId)
                Refresh();
        }

        #region Composer

        void SendText()
        {
            // Empty or whitespace-only text is not sent.
            if (string.IsNullOrWhiteSpace(etPost.Text))
                return;
            Post post = NewPost(board.Key, board.Type, Post.TypeOfPost.Text);
            post.Content = etPost.Text;
            // Sent base64-encoded, so line breaks arrive as written.
            post.ContentEncoding = "base64";
            // The box is cleared at once because the post already holds the text.
            etPost.Text = string.Empty;
            // The post is stored off the UI thread. QueuePost goes back to the UI thread only for
            // the refresh.
            Task.Run(() => QueuePost(post));
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == RequestFile && resultCode == Result.Ok)
                SendFile(board.Key, board.Type, data.GetStringExtra("filePath"));
        }

        /// <summary>
        /// Posts a copy of the file kept in the board's folder: a picture is compressed and gets a
        /// thumbnail, any other file goes as a document under its own name.
        /// </summary>
        void SendFile(string targetBoardId, int targetBoardType, string filePath)
        {
            // Only the bounds are decoded, so no pixels are loaded. A width above 0 means the file
            // decoded as a picture.
            BitmapFactory.Options bounds = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(filePath, bounds);
            bool isImage = bounds.OutWidth > 0;
            // Every file that is not a picture gets the Audio type.
            Post post = NewPost(targetBoardId, targetBoardType, isImage ? Post.TypeOfPost.Image : Post.TypeOfPost.Audio);
            // For file posts, ContentEncoding holds the original file name. Text posts hold
            // "base64" there instead.
            post.ContentEncoding = System.IO.Path.GetFileName(filePath);
            Task.Run(() =>
            {
                string localPath = System.IO.Path.Combine(MainApp.INST.SPBoardPostImagesPath, targetBoardId, post.ContentEncoding);
                // GetUniqueFilePath may change localPath so no file is overwritten. A failure here
                // or in the copy posts nothing.
                if (!FileSystem.GetUniqueFilePath(ref localPath) || !FileSystem.CopyFile(filePath, localPath))
                {
                    RunOnUiThread(() => Toast.MakeText(this, "Couldn't read the file.", ToastLength.Short).Show());
                    return;
                }
                // The name is read after any rename, so it matches the file on disk.
                post.LocalImageFileName = System.IO.Path.GetFileName(localPath);
                if (isImage)
                {
                    // The picture is compressed in place before the thumbnail and the size are
                    // taken, so both reflect the smaller file.
                    SeldeMex.Imaging.CompressImageEx(localPath);
                    using (Bitmap thumbnail = SeldeMex.Imaging.DecodeBitmap(localPath))
                    {
                        // If the thumbnail cannot be decoded it is skipped and the post still
                        // goes. Otherwise it is saved under the same name in the thumbnails
                        // folder.
                        if (thumbnail != null)
                            SeldeMex.Imaging.CompressBitmapToFileEx(thumbnail, System.IO.Path.Combine(MainApp.INST.SPBoardPostImagesThumbnailsPath, targetBoardId, post.LocalImageFileName), Bitmap.CompressFormat.Jpeg, 80);
                    }
                }
                post.FileExtension = FileSystem.GetFileExtension(localPath);
                post.FileSizeText = SeldeMex.Global.GetFileSizeText(localPath);
                QueuePost(post);
            });
        }

        static Post NewPost(string targetBoardId, int targetBoardType, int type)
        {
            Post post = new Post();
            post.Type = type;
            post.Direction = Post.TypeOfDirection.Send;
            post.State = Post.TypeOfState.UploadingToServer;
            // The sender's own post starts out read.
            post.IsRead = true;
            post.BoardId = targetBoardId;
            post.BoardType = targetBoardType;
            post.PostedBy = MainApp.INST.LoggedInUserId;
            post.PostedAt = DateTime.UtcNow;
            // A local key until the server gives the post its id.
            post.Key = post.PostedAt.ToString("yyyyMMddHHmmssfffffff");
            return post;
        }

        /// <summary>
        /// Stores the post and hands it to the post service, as CreateBoard's welcome post.
        /// </summary>
        void QueuePost(Post post)
        {
            // The service starts only when the post was stored.
            if (SeldeMex.Global.AddPost(post, dal))
                StartPostService("run", post.Key);
            // A post forwarded to another board leaves this list unchanged.
            if (post.BoardId == boardId)
                RunOnUiThread(Refresh);
        }

        void StartPostService(string cmd, string postKey)
        {
            Intent intent = new Intent(this, typeof(PostServiceEx));
            // The post service reads its command under "cmd". FileSyncService reads it under
            // StarterService.ServiceCmdKey.
            intent.PutExtra(Wifi.ExtraMessage, postKey);
            intent.PutExtra("cmd", cmd);
            StartService(intent);
        }

        void StartFileSyncService(string cmd, string postKey)
        {
            Intent intent = new Intent(this, typeof(FileSyncService));
            intent.PutExtra(Wifi.ExtraMessage, postKey);
            intent.PutExtra(StarterService.ServiceCmdKey, cmd);
            StartService(intent);
        }

        #endregion

        #region Rows

        View RowView(int position)
        {
            // GetChildAt counts only the rows on screen, so the adapter position is offset by the
            // first visible one. A row that is off screen gives null.
            return listView.GetChildAt(position - listView.FirstVisiblePosition);
        }

        public void OnClick(View v)
        {
            // Each clickable view's Tag holds its row's adapter position as text.
            int position = int.Parse(v.Tag.ToString());
            Post post = adapter[position];
            switch (v.Id)
            {
                case Resource.Id.chatWindowLinearLayout:
                    ToggleSelection(post);
                    break;
                case Resource.Id.showRatingImageButton:
                    adapter.SwapRatingPadVisibility(RowView(position), position);
                    break;
                case Resource.Id.panicImageButton:
                    Rate(position, Post.UserRating.Panic);
                    break;
                case Resource.Id.unhappyImageButton:
                    Rate(position, Post.UserRating.Unhappy);
                    break;
                case Resource.Id.neutralImageButton:
                    Rate(position, Post.UserRating.Neutral);
                    break;
                case Resource.Id.happyImageButton:
                    Rate(position, Post.UserRating.Happy);
                    break;
                case Resource.Id.adoreImageButton:
                    Rate(position, Post.UserRating.Adore);
                    break;
                case Resource.Id.bubbleRetryButton:
                    StartPostService("run", post.Key);
                    break;
                case Resource.Id.statusBarLinearLayout:
                    // Tapping the status bar re-sends the user's own posts and downloads the file
                    // again for received ones.
                    if (post.Direction == Post.TypeOfDirection.Send)
                        StartPostService("run", post.Key);
                    else
                        StartFileSyncService("downloadmedia", post.Key);
                    break;
                case Resource.Id.imageCancelImageButton:
                case Resource.Id.cancelImageButton:
                    if (post.Direction == Post.TypeOfDirection.Send)
                        StartPostService("cancel", post.Key);
                    else
                        StartFileSyncService("cancel", post.Key);
                    break;
                case Resource.Id.msgImageView:
                case Resource.Id.imageFrameLayout:
                    // Until the file is on the device, tapping downloads it instead of opening it.
                    if (post.State == Post.TypeOfState.NotAvailable)
                        StartFileSyncService("downloadmedia", post.Key);
                    else
                    {
                        Intent intent = new Intent(this, typeof(GalleryViewer));
                        intent.PutExtra("boardId", boardId);
                        // The viewer gets the local ID, while the services get the post's Key.
                        intent.PutExtra("postId", post.ID);
                        StartActivity(intent);
                    }
                    break;
                case Resource.Id.audioBgFrameLayout:
                case Resource.Id.fileBgFrameLayout:
                    if (post.State == Post.TypeOfState.NotAvailable)
                        StartFileSyncService("downloadmedia", post.Key);
                    else
                        OpenFile(post);
                    break;
            }
        }

        public bool OnLongClick(View v)
        {
            // Returning true consumes the long press, so no click follows it.
            ToggleSelection(adapter[int.Parse(v.Tag.ToString())]);
            return true;
        }

        // Voice clips are played by the app the file opens in, so the seek bar has nothing to move.
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
        }

        /// <summary>
        /// Sends the user's rating of a received post through the sync service, which keeps it
        /// queued until the server has it.
        /// </summary>
        void Rate(int position, int rate)
        {
            Post post = adapter[position];
            // A post closed for rating gets a toast and nothing is stored.
            if (!post.IsRatingEnabled)
            {
                Toast.MakeText(this, "This post is closed for rating.", ToastLength.Short).Show();
                return;
            }
            // The row's copy may hold a transfer percentage in State, so the stored post is updated.
            Post stored = dal.GetItem<Post>(post.Key);
            stored.Rating = post.Rating = rate;
            dal.SaveItem<Post>(stored);
            Intent intent = new Intent(this, typeof(SyncService));
            intent.PutExtra(StarterService.ServiceCmdKey, "postRating");
            intent.PutExtra("boardId", boardId);
            intent.PutExtra("postId", post.Key);
            intent.PutExtra("rate", rate);
            MainApp.INST.InitService(intent);
            adapter.ResetRatingPad(RowView(position), position);
        }

        void OpenFile(Post post)
        {
            Java.IO.File file = new Java.IO.File(System.IO.Path.Combine(MainApp.INST.SPBoardPostImagesPath, post.BoardId, post.LocalImageFileName));
            // The file is shared through the app's FileProvider, whose authority is the package
            // name plus ".provider". The read grant lets the other app open it.
            Intent intent = new Intent(Intent.ActionView, FileProvider.GetUriForFile(this, PackageName + ".provider", file));
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            try
            {
                StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(this, "No app on this phone opens this file.", ToastLength.Short).Show();
            }
        }

        #endregion

        #region Selection

        void ToggleSelection(Post post)
        {
            adapter.AddRemovePostSelection(post.ID);
            adapter.NotifyDataSetChanged();
            // The menu is rebuilt so Forward and Ratings follow the selection.
            InvalidateOptionsMenu();
        }

        public override void OnBackPressed()
        {
            // Back first clears a selection. Only when nothing is selected does it leave the
            // screen.
            if (adapter.SelectedItemIds.Count > 0)
            {
                adapter.DeselectAllItems();
                adapter.NotifyDataSetChanged();
                InvalidateOptionsMenu();
                return;
            }
            base.OnBackPressed();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.board_posts_menu, menu);
            return true;
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // Forward shows for any selection, but Ratings shows only for exactly one post.
            menu.FindItem(Resource.Id.mnuForward).SetVisible(adapter.SelectedItemIds.Count > 0);
            menu.FindItem(Resource.Id.mnuRatings).SetVisible(adapter.SelectedItemIds.Count == 1);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    break;
                case Resource.Id.mnuForward:
                    Forward();
                    break;
                case Resource.Id.mnuRatings:
                    ShowRatings(adapter.GetSelectedItemPostId());
                    break;
            }
            return true;
        }

        /// <summary>
        /// Posts the selected texts, or the first selected file, to one of the user's boards.
        /// </summary>
        void Forward()
        {
            int type = 0;
            string filePath = null;
            // This call fills in the kind and, for file posts, the stored file path. A mix of
            // kinds is refused.
            if (!adapter.AreAllSelectedItemsSameType(ref type, ref filePath))
            {
                Toast.MakeText(this, "Select posts of one kind to forward.", ToastLength.Short).Show();
                return;
            }
            // The texts are read now because the selection is cleared once a board is picked.
            string text = adapter.GetSelectedItemTextMessages();
            ListView boardList = (ListView)LayoutInflater.Inflate(Resource.Layout.board_selector, null);
            BoardSelectorListAdapter boards = new BoardSelectorListAdapter(this);
            boardList.Adapter = boards;
            boards.UpdateBoardList();
            SimpleAlertDialog dlg = new SimpleAlertDialog(this, "Forward to", null);
            dlg.SetNegativeButton("Cancel", (sender, e) => { });
            boardList.ItemClick += (sender, e) =>
            {
                dlg.Dismiss();
                BoardQuickDetail target = boards[e.Position];
                if (type == Post.TypeOfPost.Text)
                {
                    // All selected texts go as one new post.
                    Post post = NewPost(target.Key, target.Type, Post.TypeOfPost.Text);
                    post.Content = text;
                    post.ContentEncoding = "base64";
                    Task.Run(() => QueuePost(post));
                }
                else
                {
                    // filePath is relative to the posts folder. The file goes through SendFile
                    // again, so a picture is copied and compressed anew.
                    SendFile(target.Key, target.Type, System.IO.Path.Combine(MainApp.INST.SPBoardPostImagesPath, filePath));
                }
                // The selection is cleared at once while the copy or the store still runs in the
                // background. The toast can therefore show before the post exists.
                adapter.DeselectAllItems();
                adapter.NotifyDataSetChanged();
                InvalidateOptionsMenu();
                Toast.MakeText(this, "Forwarded to " + target.Dn + ".", ToastLength.Short).Show();
            };
            dlg.Display(true, null, boardList);
        }

        /// <summary>
        /// How many users gave the post each rating, as the server counts them.
        /// </summary>
        async void ShowRatings(string postId)
        {
            ApiGetPostRatings api = new ApiGetPostRatings(MainApp.INST) { boardId = boardId, postId = postId };
            int code = await api.ExecuteAsync(MainApp.INST.WebRequestUI, dal);
            // A non-200 code goes to the default handler and no dialog shows.
            if (code != 200)
            {
                Global.DefaultErrorHandler(this, "GetPostRatings", code, null);
                return;
            }
            SimpleAlertDialog dlg = new SimpleAlertDialog(this, "Ratings", "Panic: " + api.rate1Count + "\nUnhappy: " + api.rate2Count + "\nNeutral: " + api.rate3Count + "\nHappy: " + api.rate4Count + "\nAdore: " + api.rate5Count);
            dlg.SetPositiveButton("OK", (sender, e) => { });
            dlg.Display();
        }

        #endregion
    }
}
