/*
 * Binds the posts of one board to an Android list view, one row per post, each drawn by a layout
 * chosen from its type. UpdatePostList reads a window of the newest posts through the DAL into the
 * posts list, puts a synthetic "show more" row in front when older posts exist, and raises
 * NotifyDataSetChanged. The list view then calls GetView for each row, which reuses or inflates
 * the row view and fills it through ResetContent and ResetProgressState. Selection is kept as post
 * IDs, so it survives reloads that shift positions. Each click target carries its row position as
 * a string Tag and reports to the hosting Activity, which must implement the listener interfaces
 * cast from context. The thumbnail folder, the post being uploaded or downloaded, and the last
 * opened board are shared through MainApp.INST.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SeldeMex;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Path = System.IO.Path;

namespace net.syronix.globalboard
{
    /// <summary>
    /// A BaseAdapter&lt;Post&gt;: Count, the indexer and GetView all read the same posts list, so
    /// every position the list view passes is an index into it, with the show-more row, when
    /// present, at index 0.
    /// </summary>
    public class BoardListAdapter : BaseAdapter<Post>
    {
        /// <summary>
        /// The hosting Activity, used to inflate rows and cast to click, long-click and seek-bar
        /// listener interfaces; if it does not implement one of them, the cast throws
        /// InvalidCastException when a row needs that listener.
        /// </summary>
        Activity context;
        /// <summary>
        /// The board whose posts are loaded; it also names the thumbnail subfolder kept in
        /// tnImageFolderPath.
        /// </summary>
        string boardId;
        /// <summary>
        /// Board kind from UpdatePostList; values 1, 2, 4 and 5 change how authors and the
        /// sent-status icon are shown. It stays 0 until UpdatePostList is first called.
        /// </summary>
        int boardType;
        /// <summary>
        /// Compared with Post.PostedBy to tell the user's own posts from others, for the "By Me"
        /// label and the status icon.
        /// </summary>
        string currentUserId;
        /// <summary>
        /// Rows in display order: the optional show-more row, then loaded posts in ascending ID
        /// order. UpdatePostList replaces this list on each reload.
        /// </summary>
        List<Post> posts;
        /// <summary>
        /// Post IDs, not row positions, in the order they were selected; GetSelectedItemPost and
        /// GetSelectedItemPostId use the first entry.
        /// </summary>
        public List<int> SelectedItemIds;
        /// <summary>
        /// Folder holding this board's image thumbnails, rebuilt whenever boardId changes.
        /// </summary>
        string tnImageFolderPath;
        /// <summary>
        /// How many of the newest posts to load; it carries over between UpdatePostList calls, so
        /// "show more" keeps growing the window.
        /// </summary>
        int displayRowCount;
        /// <summary>
        /// Step by which the window grows and its minimum size.
        /// </summary>
        const int displayRowIncrementCount = 10;

        /// <summary>
        /// Starts with an empty list and a window of 10 rows; nothing is shown until UpdatePostList
        /// loads posts.
        /// </summary>
        public BoardListAdapter(Activity context, string bId, string userId, DAL dal)
        {
            this.context = context;
            boardId = bId;
            currentUserId = userId;
            displayRowCount = displayRowIncrementCount;
            posts = new List<Post>();
            SelectedItemIds = new List<int>();
            // Thumbnails live under a per-board subfolder of the shared thumbnail root.
            tnImageFolderPath = Path.Combine(MainApp.INST.SPBoardPostImagesThumbnailsPath, boardId);
        }

        /// <summary>
        /// Finalizer that empties the selection and the post list when the adapter is collected.
        /// </summary>
        ~BoardListAdapter()
        {
            DeselectAllItems();
            posts.Clear();
        }

        /// <summary>
        /// Toggles one post's selection and returns true if the post is now selected, or false if
        /// it was just removed. For example, calling it twice with ID 7 adds 7 and returns true,
        /// then removes 7 and returns false.
        /// </summary>
        public bool AddRemovePostSelection(int postId)
        {
            // IndexOf gives -1 when the ID is not yet selected, which picks the add path.
            int findIndex = SelectedItemIds.IndexOf(postId);
            if (findIndex == -1)
            {
                SelectedItemIds.Add(postId);
                return true;
            }
            else
            {
                SelectedItemIds.RemoveAt(findIndex);
                return false;
            }
        }

        /// <summary>
        /// Clears the selection without refreshing the list; a row repaints its selected background
        /// only the next time GetView draws it.
        /// </summary>
        public void DeselectAllItems()
        {
            SelectedItemIds.Clear();
        }

        /// <summary>
        /// Checks whether all selected posts that are loaded share one type, walking posts in list
        /// order. On return, type holds the first selected post's type, or 0 if none is selected,
        /// and the method returns true in that case. For example, selecting a text post and then an
        /// image post gives false with type set to the text type.
        /// </summary>
        public bool AreAllSelectedItemsSameType(ref int type, ref string selectedFilePath)
        {
            // Stays true unless a type mismatch is found; selected IDs with no loaded post are
            // simply skipped.
            bool retVal = true;
            // Zero marks "no selected post seen yet"; the first match replaces it.
            type = 0;
            for (int index = 0; index < posts.Count; index++)
            {
                if (SelectedItemIds.IndexOf(posts[index].ID) != -1)
                {
                    if (type == 0)
                    {
                        type = posts[index].Type;
                        // The path is set only when the first selected post is an image or audio
                        // file, and it is relative: board ID, a slash, then the local file name.
                        // In other cases the caller's value is left untouched.
                        if (type == Post.TypeOfPost.Image || type == Post.TypeOfPost.Audio)
                            selectedFilePath = posts[index].BoardId + "/" + posts[index].LocalImageFileName;
                    }
                    else
                    {
                        // One differing type is enough to answer false, so the loop stops there.
                        if (type != posts[index].Type)
                        {
                            retVal = false;
                            break;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Joins the Content of every selected loaded post in list order, which is ascending ID and
        /// not selection order. Returns an empty string when nothing selected is loaded.
        /// </summary>
        public string GetSelectedItemTextMessages()
        {
            string messages = "";
            for (int index = 0; index < posts.Count; index++)
            {
                if (SelectedItemIds.IndexOf(posts[index].ID) != -1)
                {
                    // Posts after the first are separated by a blank line, CR LF twice. While the
                    // joined text is still empty, because earlier selected contents were empty, no
                    // separator is added.
                    if (string.IsNullOrEmpty(messages))
                        messages += posts[index].Content;
                    else
                        messages += "\r\n\r\n" + posts[index].Content;
                }
            }
            return messages;
        }

        /// <summary>
        /// Returns the Key of the first selected post, the one selected earliest, or an empty
        /// string if nothing is selected or that post is not in the loaded window.
        /// </summary>
        public string GetSelectedItemPostId()
        {
            string postId = string.Empty;
            if (SelectedItemIds.Count > 0)
            {
                // Only the first selected ID is looked up; any others are ignored.
                int findID = SelectedItemIds[0];
                for (int index = 0; index < posts.Count; index++)
                {
                    if (posts[index].ID == findID)
                    {
                        // Appending to the empty string yields the Key as text.
                        postId += posts[index].Key;
                        break;
                    }
                }
            }
            return postId;
        }

        /// <summary>
        /// Same lookup as GetSelectedItemPostId, but it returns the Post object itself, or null
        /// when nothing is selected or the first selected post is not loaded.
        /// </summary>
        public Post GetSelectedItemPost()
        {
            Post retPost = null;
            if (SelectedItemIds.Count > 0)
            {
                int findID = SelectedItemIds[0];
                for (int index = 0; index < posts.Count; index++)
                {
                    if (posts[index].ID == findID)
                    {
                        retPost = posts[index];
                        break;
                    }
                }
            }
            return retPost;
        }

        /// <summary>
        /// Reloads the board's newest posts through the DAL and refreshes the list. The window is
        /// grown to hold every unread post plus one, kept at no less than 10, and grown by 10 more
        /// when showMoreRows is set. Example: a window of 10 with 15 unread becomes 16; with
        /// showMoreRows it becomes 26; with 40 posts on the board the query takes 26 rows at offset
        /// 14, which are the newest 26, and a show-more row is added in front.
        /// </summary>
        public void UpdatePostList(DAL dal, string bId, int bType, int unreadCont, bool showMoreRows = false)
        {
            // Switching boards moves the thumbnail folder too, so images are not looked up under
            // the previous board.
            if (bId != boardId)
            {
                boardId = bId;
                tnImageFolderPath = Path.Combine(MainApp.INST.SPBoardPostImagesThumbnailsPath, boardId);
            }
            // Recorded before any row is drawn, because ResetContent and ResetProgressState read
            // it.
            boardType = bType;
            // Strictly less: with a window of 10 and exactly 10 unread, the window is not changed.
            if (displayRowCount < unreadCont)
                displayRowCount = unreadCont + 1;
            if (displayRowCount < displayRowIncrementCount)
                displayRowCount = displayRowIncrementCount;
            // Applied after both minimums, so each "show more" request adds exactly 10 rows on top
            // of them.
            if (showMoreRows)
                displayRowCount += displayRowIncrementCount;
            bool showMore = false;
            // Counts only posts not marked deleted, matching the row query below, so the offset
            // lines up with it.
            var totaldRows = dal.ExecuteScalerValue<int>("select count(*) from Post where BoardId = ? and IsDeleted = 0", boardId);
            // Older posts remain beyond the window, so a show-more row is needed.
            if (totaldRows > displayRowCount)
            {
                showMore = true;
            }
            else
            {
                // The whole board fits, so the window shrinks to the real count and the offset
                // below becomes 0. With 0 posts the window is 0 here, and the minimum of 10
                // restores it on the next call.
                displayRowCount = totaldRows;
            }
            posts.Clear();
            // Ascending ID with offset total minus window returns the newest rows, oldest of them
            // first. For example, 40 rows with a window of 26 skip the 14 oldest.
            posts = dal.QueryRecords<Post>("select * from Post where BoardId = ? and IsDeleted = 0 order by ID ASC limit ? offset ?", boardId, displayRowCount, (totaldRows - displayRowCount));
            // The synthetic row goes at index 0, above the oldest loaded post, and is recognised
            // in GetView by its ID of -1.
            if (showMore)
            {
                Post showMorePost = new Post();
                // -1 is the marker GetView tests to draw the show-more layout instead of a post.
                showMorePost.ID = -1;
                showMorePost.Type = Post.TypeOfPost.ShowMoreRow;
                posts.Insert(0, showMorePost);
            }
            // Publishes which board is open and its post count to the shared app state, counting
            // deleted posts out.
            MainApp.INST.LastOpenedBoardId = boardId;
            MainApp.INST.LastOpenedBoardPostCount = totaldRows;
            // Tells the list view to requery Count and redraw the visible rows.
            NotifyDataSetChanged();
        }

        /// <summary>
        /// The row ID is the position, so it changes whenever the window grows or the show-more row
        /// appears.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the list entry at that position; the show-more row, when present, is index 0.
        /// </summary>
        public override Post this[int index]
        {
            get { return posts[index]; }
        }

        /// <summary>
        /// Includes the show-more row when one is present.
        /// </summary>
        public override int Count
        {
            get { return posts.Count; }
        }

        /// <summary>
        /// Must cover every value GetItemViewType can return, 0 through 4, so the list view keeps a
        /// recycle pool for each and hands GetView a convertView of the matching kind.
        /// </summary>
        public override int ViewTypeCount
        {
            get { return 5; }
        }

        /// <summary>
        /// Voice audio, meaning audio with a nonzero duration, gets its own slot 4; every other row
        /// uses its type minus one. This split matches GetView, which draws audio with zero
        /// duration as a general file and audio with a duration as a voice message, so those two
        /// layouts are never recycled into each other.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (posts[position].Type != Post.TypeOfPost.Audio || posts[position].AudioDurationInMs == 0)
                return posts[position].Type - 1;
            return 4;
        }

        /// <summary>
        /// Builds or reuses the row view for one position. convertView is reused only when the list
        /// view passes one, which it does from the pool of the same view type. Picture, voice and
        /// file rows first dispose the drawable left in their main image before that image is
        /// rebound. Every post row is then filled by ResetContent and ResetProgressState, marked as
        /// selected or not, and its bubble is wired to the Activity with the position as its Tag.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = null;
            Post post = posts[position];
            // The show-more row is only inflated or reused; no post data is bound to it and it
            // gets no click listener here.
            if (post.ID == -1)
            {
                //Show More Row
                view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ShowMoreRow, null);
            }
            else
            {
                // The type picks one of the inflated layouts; the ResetProgressState switch below
                // binds the same cases.
                switch (post.Type)
                {
                    case Post.TypeOfPost.Text:
                        {
                            // Text Message
                            view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.TextMessageRow, null);
                            break;
                        }
                    case Post.TypeOfPost.Image:
                        {
                            // Picture
                            if (convertView != null)
                            {
                                view = convertView;
                                // Releases the bitmap a recycled picture row still shows before a
                                // new thumbnail is decoded into it in ResetProgressState.
                                view.FindViewById<ImageView>(Resource.Id.msgImageView).Drawable?.Dispose();
                            }
                            else
                            {
                                view = context.LayoutInflater.Inflate(Resource.Layout.FileImageMesageRow, null);
                            }
                            break;
                        }
                    case Post.TypeOfPost.Audio:
                        {
                            // Audio with a duration is drawn as a playable voice message; audio
                            // without one uses the general file layout.
                            if (post.AudioDurationInMs != 0)
                            {
                                // Audio Voice
                                if (convertView != null)
                                {
                                    view = convertView;
                                    // Releases the previous drawable of the recycled voice row's
                                    // play button before it is set again.
                                    view.FindViewById<ImageView>(Resource.Id.playImageButton).Drawable?.Dispose();
                                }
                                else
                                {
                                    view = context.LayoutInflater.Inflate(Resource.Layout.FileAudioMesageRow, null);
                                }
                            }
                            else
                            {
                                // General File
                                if (convertView != null)
                                {
                                    view = convertView;
                                    // Releases the previous file icon of a recycled file row
                                    // before ResetProgressState sets a new one.
                                    view.FindViewById<ImageView>(Resource.Id.fileBgImageView).Drawable?.Dispose();
                                }
                                else
                                {
                                    view = context.LayoutInflater.Inflate(Resource.Layout.FileGeneralMesageRow, null);
                                }
                            }
                            break;
                        }
                }
                // Content first, then transfer state: ResetProgressState can override the date
                // stamp and the rating button this step sets up.
                ResetContent(view, position);
                ResetProgressState(view, position);
                if (view != null)
                {
                    // Selection is looked up by post ID, so a highlighted row follows its post
                    // when positions shift after a reload.
                    if (SelectedItemIds.IndexOf(post.ID) > -1)
                        view.FindViewById<LinearLayout>(Resource.Id.dateTimeBgLinearLayout).SetBackgroundResource(Resource.Drawable.DateBg_Selected);
                    else
                        view.FindViewById<LinearLayout>(Resource.Id.dateTimeBgLinearLayout).SetBackgroundResource(Resource.Drawable.DateBg);
                }
                View linearL = view.FindViewById<LinearLayout>(Resource.Id.chatWindowLinearLayout);
                // The click handler reads the position back from this Tag, so it must be reset on
                // every bind of a recycled view.
                linearL.Tag = position.ToString();
                linearL.SetOnClickListener((View.IOnClickListener)context);
            }
            return view;
        }

        /// <summary>
        /// Fills the parts every post layout shares: the date stamp, the author line by board type,
        /// and the rating pad, which is always collapsed here.
        /// </summary>
        public void ResetContent(View view, int adapterDataPosition)
        {
            if (view != null)
            {
                Post post = posts[adapterDataPosition];
                ResetDateTimeStamp(view, adapterDataPosition);
                // Board types 1 and 2 name every author. Types 4 and 5 show only "By Me" on the
                // user's own posts. Any other type hides the author line.
                if (boardType == 1 || boardType == 2)
                {
                    view.FindViewById<TextView>(Resource.Id.authorTextView).Text = (currentUserId == post.PostedBy ? "By Me" : "By " + post.PostedByUser);
                    view.FindViewById<TextView>(Resource.Id.authorTextView).Visibility = ViewStates.Visible;
                }
                else if (boardType == 4 || boardType == 5)
                {
                    // On types 4 and 5, others' posts keep the author line Invisible, not Gone, so
                    // the space stays reserved.
                    if (currentUserId == post.PostedBy)
                    {
                        view.FindViewById<TextView>(Resource.Id.authorTextView).Text = "By Me";
                        view.FindViewById<TextView>(Resource.Id.authorTextView).Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.authorTextView).Visibility = ViewStates.Invisible;
                    }
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.authorTextView).Visibility = ViewStates.Invisible;
                }
                // A rebound row always starts with its rating pad collapsed, even if the recycled
                // view had it open.
                view.FindViewById<LinearLayout>(Resource.Id.rateingLinearLayout).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Writes the post time in local time: only hours and minutes for a post from today, and
        /// day, abbreviated month, hours and minutes otherwise. For example, a post from today at
        /// 09:05 shows "09:05".
        /// </summary>
        public void ResetDateTimeStamp(View view, int adapterDataPosition)
        {
            if (view != null)
            {
                Post post = posts[adapterDataPosition];
                // Posts dated before 2014 are treated as having no usable timestamp, and their
                // date field is hidden. This early return leaves any text from a recycled row in
                // place but invisible; other posts show it again.
                if (post.PostedAt.Year < 2014)
                {
                    view.FindViewById<TextView>(Resource.Id.dateTextView).Visibility = ViewStates.Invisible;
                    return;
                }
                view.FindViewById<TextView>(Resource.Id.dateTextView).Visibility = ViewStates.Visible;
                string txtDT = "";
                // ToLocalTime treats a DateTime of unspecified kind as UTC, so stored times are
                // converted as UTC unless marked local. The day compared is the local one.
                if (System.DateTime.Now.Date == post.PostedAt.ToLocalTime().Date)
                    txtDT = post.PostedAt.ToLocalTime().ToString("HH:mm");
                else
                    txtDT = post.PostedAt.ToLocalTime().ToString("dd-MMM HH:mm");
                view.FindViewById<TextView>(Resource.Id.dateTextView).Text = txtDT;
            }
        }

        /// <summary>
        /// Re-renders the rating pad only when it is already open, so the current choice is shown
        /// again without opening a closed pad.
        /// </summary>
        public void ResetRatingPad(View view, int adapterDataPosition)
        {
            if (view.FindViewById<LinearLayout>(Resource.Id.rateingLinearLayout).Visibility == ViewStates.Visible)
                ShowRatingPad(view, adapterDataPosition);
        }

        /// <summary>
        /// Toggles the pad: closes it if visible, otherwise opens and fills it.
        /// </summary>
        public void SwapRatingPadVisibility(View view, int adapterDataPosition)
        {
            if (view.FindViewById<LinearLayout>(Resource.Id.rateingLinearLayout).Visibility == ViewStates.Visible)
                HideRatingPad(view, adapterDataPosition);
            else
                ShowRatingPad(view, adapterDataPosition);
        }

        /// <summary>
        /// Opens the rating pad and sets its five buttons. The button matching the post's current
        /// rating shows its blue icon and has no listener, so it cannot be chosen again. Every
        /// other button shows its gray icon, carries the row position as Tag, and reports clicks to
        /// the Activity.
        /// </summary>
        public void ShowRatingPad(View view, int adapterDataPosition)
        {
            view.FindViewById<LinearLayout>(Resource.Id.rateingLinearLayout).Visibility = ViewStates.Visible;

            ImageButton ratingButton = view.FindViewById<ImageButton>(Resource.Id.panicImageButton);
            // Each of the five buttons repeats this same test for its own rating value, so at most
            // one of them can be blue.
            if (posts[adapterDataPosition].Rating == Post.UserRating.Panic)
            {
                ratingButton.SetImageResource(Resource.Drawable.panic_blue);
                // Removing the listener keeps a recycled button from still answering clicks for
                // its previous rating.
                ratingButton.SetOnClickListener(null);
            }
            else
            {
                ratingButton.SetImageResource(Resource.Drawable.panic_gray);
                // The Activity reads the row position back from this Tag when the button is
                // clicked.
                ratingButton.Tag = adapterDataPosition.ToString();
                ratingButton.SetOnClickListener((View.IOnClickListener)context);
            }

            ratingButton = view.FindViewById<ImageButton>(Resource.Id.unhappyImageButton);
            if (posts[adapterDataPosition].Rating == Post.UserRating.Unhappy)
            {
                ratingButton.SetImageResource(Resource.Drawable.tooth_down_blue);
                ratingButton.SetOnClickListener(null);
            }
            else
            {
                ratingButton.SetImageResource(Resource.Drawable.tooth_down_gray);
                ratingButton.Tag = adapterDataPosition.ToString();
                ratingButton.SetOnClickListener((View.IOnClickListener)context);
            }

            ratingButton = view.FindViewById<ImageButton>(Resource.Id.neutralImageButton);
            if (posts[adapterDataPosition].Rating == Post.UserRating.Neutral)
            {
                ratingButton.SetImageResource(Resource.Drawable.dash_blue);
                ratingButton.SetOnClickListener(null);
            }
            else
            {
                ratingButton.SetImageResource(Resource.Drawable.dash_gray);
                ratingButton.Tag = adapterDataPosition.ToString();
                ratingButton.SetOnClickListener((View.IOnClickListener)context);
            }


            ratingButton = view.FindViewById<ImageButton>(Resource.Id.happyImageButton);
            if (posts[adapterDataPosition].Rating == Post.UserRating.Happy)
            {
                ratingButton.SetImageResource(Resource.Drawable.smiley_blue_faced);
                ratingButton.SetOnClickListener(null);
            }
            else
            {
                ratingButton.SetImageResource(Resource.Drawable.smiley_gray_faced);
                ratingButton.Tag = adapterDataPosition.ToString();
                ratingButton.SetOnClickListener((View.IOnClickListener)context);
            }


            ratingButton = view.FindViewById<ImageButton>(Resource.Id.adoreImageButton);
            if (posts[adapterDataPosition].Rating == Post.UserRating.Adore)
            {
                ratingButton.SetImageResource(Resource.Drawable.tooth_up_blue);
                ratingButton.SetOnClickListener(null);
            }
            else
            {
                ratingButton.SetImageResource(Resource.Drawable.tooth_up_gray);
                ratingButton.Tag = adapterDataPosition.ToString();
                ratingButton.SetOnClickListener((View.IOnClickListener)context);
            }
        }

        /// <summary>
        /// Collapses the rating pad, detaches all five button listeners so hidden buttons report no
        /// clicks, then restores the single button that shows the current rating.
        /// </summary>
        public void HideRatingPad(View view, int adapterDataPosition)
        {
            view.FindViewById<LinearLayout>(Resource.Id.rateingLinearLayout).Visibility = ViewStates.Gone;
            view.FindViewById<ImageButton>(Resource.Id.panicImageButton).SetOnClickListener(null);
            view.FindViewById<ImageButton>(Resource.Id.unhappyImageButton).SetOnClickListener(null);
            view.FindViewById<ImageButton>(Resource.Id.neutralImageButton).SetOnClickListener(null);
            view.FindViewById<ImageButton>(Resource.Id.happyImageButton).SetOnClickListener(null);
            view.FindViewById<ImageButton>(Resource.Id.adoreImageButton).SetOnClickListener(null);
            // Closing the pad must restore the compact rating button, or the row would show
            // neither.
            ResetRattingButtion(view, adapterDataPosition);
        }

        /// <summary>
        /// Chooses between the rating button row and the compact show-rating button. A sent post
        /// that is not yet confirmed, or a received board-only post, shows the rating button row
        /// and hides the compact button. Every other post hides the row and shows the compact
        /// button, with an icon for its current rating and a default icon when none matches.
        /// </summary>
        public void ResetRattingButtion(View view, int adapterDataPosition)
        {
            ImageButton showBtn = view.FindViewById<ImageButton>(Resource.Id.showRatingImageButton);
            View ratingButtonRow = view.FindViewById<View>(Resource.Id.ratingButtonRow);
            // Both early returns also drop the compact button's listener, so a recycled view
            // cannot open a rating for these posts.
            if (posts[adapterDataPosition].Direction == Post.TypeOfDirection.Send && posts[adapterDataPosition].State != Post.TypeOfState.Confirmed)
            {
                ratingButtonRow.Visibility = ViewStates.Visible;
                showBtn.Visibility = ViewStates.Gone;
                showBtn.SetOnClickListener(null);
                return;
            }
            else if (posts[adapterDataPosition].Direction == Post.TypeOfDirection.Receive && posts[adapterDataPosition].Visibility == Post.VisibilityType.BoardOnly)
            {
                ratingButtonRow.Visibility = ViewStates.Visible;
                showBtn.Visibility = ViewStates.Gone;
                showBtn.SetOnClickListener(null);
                return;
            }
            // From here on, the compact button is live: it carries the position and opens the pad
            // through the Activity.
            ratingButtonRow.Visibility = ViewStates.Gone;
            showBtn.Tag = adapterDataPosition.ToString();
            showBtn.SetOnClickListener((View.IOnClickListener)context);
            // Five rating values each map to one icon; any other value, such as no rating yet,
            // falls to the final icon.
            if (posts[adapterDataPosition].Rating == Post.UserRating.Panic)
                showBtn.SetImageResource(Resource.Drawable.panic_fun);
            else if (posts[adapterDataPosition].Rating == Post.UserRating.Unhappy)
                showBtn.SetImageResource(Resource.Drawable.tooth_down);
            else if (posts[adapterDataPosition].Rating == Post.UserRating.Neutral)
                showBtn.SetImageResource(Resource.Drawable.dash);
            else if (posts[adapterDataPosition].Rating == Post.UserRating.Happy)
                showBtn.SetImageResource(Resource.Drawable.smiley_faced);
            else if (posts[adapterDataPosition].Rating == Post.UserRating.Adore)
                showBtn.SetImageResource(Resource.Drawable.tooth_up);
            else
                showBtn.SetImageResource(Resource.Drawable.neutral);
            // Made visible only after its icon and listener are set.
            showBtn.Visibility = ViewStates.Visible;
        }


        /// <summary>
        /// Binds the type-specific body and the transfer status of one row: text with a retry
        /// button, a picture thumbnail, a voice player, or a generic file. It then refreshes the
        /// date, the sent-status icon, the board-only label and the rating button. A non-negative
        /// State is treated as a transfer percentage shown in a progress bar; the named states
        /// select the other layouts.
        /// </summary>
        public void ResetProgressState(View view, int adapterDataPosition)
        {
            if (view != null)
            {
                Post post = posts[adapterDataPosition];
                // A stored DownloadingFile state is replaced by the live state the app keeps for
                // the single post it is uploading, matched by Key. This changes the Post object
                // itself, not only the view.
                if (post.Direction == Post.TypeOfDirection.Send && post.State == Post.TypeOfState.DownloadingFile && post.Key == MainApp.INST.BeingUploadedPostId)
                    post.State = MainApp.INST.BeingUploadedState;
                // The same replacement for incoming posts, using the post currently being
                // downloaded.
                if (post.Direction == Post.TypeOfDirection.Receive && post.State == Post.TypeOfState.DownloadingFile && post.Key == MainApp.INST.BeingDownloadedPostId)
                    post.State = MainApp.INST.BeingDownloadedState;
                // The cases match the layouts GetView inflated; the show-more row never reaches
                // this method.
                switch (post.Type)
                {
                    case Post.TypeOfPost.Text:
                        {
                            // Text Message
                            TextView msgText = view.FindViewById<TextView>(Resource.Id.textBodyTextView);
                            msgText.Text = post.Content;
                            msgText.Tag = adapterDataPosition.ToString();
                            Button retryButton = view.FindViewById<Button>(Resource.Id.bubbleRetryButton);
                            // With no transformation method, the retry label is shown as written
                            // in the layout instead of being changed, for example to capitals.
                            retryButton.TransformationMethod = null;
                            // A failed upload shows the retry button, with the position as Tag.
                            // Confirmed hides both spinner and button, and any other state shows
                            // the spinner.
                            if (post.State == Post.TypeOfState.UploadFailed)
                            {
                                // Failed to upload
                                view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                retryButton.Visibility = ViewStates.Visible;
                                retryButton.Tag = adapterDataPosition.ToString();
                                retryButton.SetOnClickListener((View.IOnClickListener)context);
                            }
                            else if (post.State == Post.TypeOfState.Confirmed)
                            {
                                // Success Uploaded to Server
                                view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                retryButton.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                // In process of uploadeding
                                view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Visible;
                                retryButton.Visibility = ViewStates.Gone;
                            }
                            break;
                        }
                    case Post.TypeOfPost.Image:
                        {
                            // Picture
                            ImageView imgView = view.FindViewById<ImageView>(Resource.Id.msgImageView);
                            FrameLayout imgFrameLayout = view.FindViewById<FrameLayout>(Resource.Id.imageFrameLayout);
                            // NotAvailable shows a download icon, and both the image and its frame
                            // take clicks and long clicks, so tapping either can start a download.
                            if (post.State == Post.TypeOfState.NotAvailable)
                            {
                                // NotAvailable
                                imgView.SetImageResource(Resource.Drawable.minidownload);
                                imgView.Visibility = ViewStates.Visible;
                                imgView.Tag = adapterDataPosition.ToString();
                                imgView.SetOnClickListener((View.IOnClickListener)context);
                                imgView.SetOnLongClickListener((View.IOnLongClickListener)context);
                                imgFrameLayout.SetBackgroundResource(Resource.Drawable.FileBgMessage);
                                imgFrameLayout.Tag = adapterDataPosition.ToString();
                                imgFrameLayout.SetOnClickListener((View.IOnClickListener)context);
                                imgFrameLayout.SetOnLongClickListener((View.IOnLongClickListener)context);
                            }
                            else if ((post.State == Post.TypeOfState.Confirmed || post.Direction == Post.TypeOfDirection.Send) && !string.IsNullOrEmpty(post.LocalImageFileName))
                            {
                                // Available locally; without a local file the row is cleared below
                                if (!string.IsNullOrEmpty(post.LocalImageFileName))
                                {
                                    // Decodes the stored thumbnail from the board's thumbnail
                                    // folder; BitmapFactory.DecodeFile returns null when the file
                                    // is missing or cannot be decoded.
                                    Bitmap imageBitmap = BitmapFactory.DecodeFile(Path.Combine(tnImageFolderPath, post.LocalImageFileName));
                                    // A null result shows the placeholder image instead of leaving
                                    // the old picture.
                                    if (imageBitmap != null)
                                        imgView.SetImageBitmap(imageBitmap);
                                    else
                                        imgView.SetImageResource(Resource.Drawable.image_placeholder_found_in_internet);
                                    imgView.Visibility = ViewStates.Visible;
                                    imgView.Tag = adapterDataPosition.ToString();
                                    imgView.SetOnClickListener((View.IOnClickListener)context);
                                    imgView.SetOnLongClickListener((View.IOnLongClickListener)context);
                                    // Once the picture is shown, the frame turns white and stops
                                    // taking clicks, so only the image itself reacts.
                                    imgFrameLayout.SetBackgroundColor(Color.White);
                                    imgFrameLayout.SetOnClickListener(null);
                                    imgFrameLayout.SetOnLongClickListener(null);
                                }
                            }
                            else
                            {
                                imgView.Visibility = ViewStates.Gone;
                                imgView.SetOnClickListener(null);
                                imgView.SetOnLongClickListener(null);
                                imgFrameLayout.SetBackgroundResource(Resource.Drawable.FileBgMessage);
                                imgFrameLayout.SetOnClickListener(null);
                                imgFrameLayout.SetOnLongClickListener(null);
                            }
                            // The status strip below the picture uses the same state order as the
                            // voice and file branches.
                            LinearLayout statusBarLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.statusBarLinearLayout);
                            ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
                            TextView fileSizeTextView = view.FindViewById<TextView>(Resource.Id.fileSizeTextView);
                            ImageButton cancelbutton = view.FindViewById<ImageButton>(Resource.Id.imageCancelImageButton);
                            fileSizeTextView.Text = post.FileSizeText;
                            // The three in-progress states are tested before the State >= 0
                            // branch, so they take the spinner layout even if their values are
                            // non-negative. Because that branch comes next, the Confirmed,
                            // UploadFailed and NotAvailable branches after it are reached only by
                            // negative values.
                            if (post.State == Post.TypeOfState.UploadingToServer || post.State == Post.TypeOfState.DownloadingFile || post.State == Post.TypeOfState.Compressing)
                            {
                                // In process of upload
                                view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Visible;
                                progressBar.Visibility = ViewStates.Gone;
                                statusBarLinearLayout.Visibility = ViewStates.Gone;
                                statusBarLinearLayout.SetOnClickListener(null);
                                fileSizeTextView.Visibility = ViewStates.Visible;
                                cancelbutton.Visibility = ViewStates.Visible;
                                cancelbutton.Tag = adapterDataPosition.ToString();
                                cancelbutton.SetOnClickListener((View.IOnClickListener)context);
                            }
                            else if (post.State >= 0)
                            {
                                // In process of download
                                progressBar.Visibility = ViewStates.Visible;
                                // Here State itself is the percentage drawn on the bar, with a
                                // cancel button beside it.
                                progressBar.Progress = post.State;
                                view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                statusBarLinearLayout.Visibility = ViewStates.Gone;
                                statusBarLinearLayout.SetOnClickListener(null);
                                fileSizeTextView.Visibility = ViewStates.Visible;
                                cancelbutton.Visibility = ViewStates.Visible;
                                cancelbutton.Tag = adapterDataPosition.ToString();
                                cancelbutton.SetOnClickListener((View.IOnClickListener)context);
                            }
                            else if (post.State == Post.TypeOfState.Confirmed)
                            {
                                // Transfer completed
                                view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                progressBar.Visibility = ViewStates.Gone;
                                statusBarLinearLayout.Visibility = ViewStates.Gone;
                                statusBarLinearLayout.SetOnClickListener(null);
                                fileSizeTextView.Visibility = ViewStates.Gone;
                                cancelbutton.Visibility = ViewStates.Gone;
                                cancelbutton.SetOnClickListener(null);
                            }
                            else if (post.State == Post.TypeOfState.UploadFailed)
                            {
                                // Not transferred
                                statusBarLinearLayout.Visibility = ViewStates.Visible;
                                statusBarLinearLayout.Tag = adapterDataPosition.ToString();
                                // The strip's icon shows whether a failed transfer was an upload,
                                // for a sent post, or a download; tapping the strip goes to the
                                // Activity with the position as Tag.
                                if (post.Direction == Post.TypeOfDirection.Send)
                                    view.FindViewById<ImageView>(Resource.Id.fileBarImageView).SetImageResource(Resource.Drawable.baseline_file_upload_black_18);
                                else
                                    view.FindViewById<ImageView>(Resource.Id.fileBarImageView).SetImageResource(Resource.Drawable.baseline_file_download_black_18);
                                statusBarLinearLayout.SetOnClickListener((View.IOnClickListener)context);
                                view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                progressBar.Visibility = ViewStates.Gone;
                                fileSizeTextView.Visibility = ViewStates.Visible;
                                cancelbutton.Visibility = ViewStates.Gone;
                                cancelbutton.SetOnClickListener(null);
                            }
                            else if (post.State == Post.TypeOfState.NotAvailable)
                            {
                                // Not available
                                statusBarLinearLayout.Visibility = ViewStates.Gone;
                                statusBarLinearLayout.SetOnClickListener(null);
                                progressBar.Visibility = ViewStates.Gone;
                                fileSizeTextView.Visibility = ViewStates.Visible;
                                cancelbutton.Visibility = ViewStates.Gone;
                                view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                            }
                            break;
                        }
                    case Post.TypeOfPost.Audio:
                        {
                            // Must agree with GetView and GetItemViewType: only audio with a
                            // nonzero duration gets the voice layout.
                            if (post.AudioDurationInMs != 0)
                            {
                                // Audio Voice
                                ImageView playImageButton = view.FindViewById<ImageView>(Resource.Id.playImageButton);
                                FrameLayout audioBgFrameLayout = view.FindViewById<FrameLayout>(Resource.Id.audioBgFrameLayout);
                                LinearLayout playerLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.playerLinearLayout);
                                // A voice message not yet downloaded shows the download icon on
                                // the play button, and the player bar stays hidden until the file
                                // is fetched.
                                if (post.State == Post.TypeOfState.NotAvailable)
                                {
                                    // Not Downloaded
                                    playImageButton.SetImageResource(Resource.Drawable.minidownload);
                                    playImageButton.Visibility = ViewStates.Visible;
                                    audioBgFrameLayout.Tag = adapterDataPosition.ToString();
                                    audioBgFrameLayout.SetOnClickListener((View.IOnClickListener)context);
                                    audioBgFrameLayout.SetOnLongClickListener((View.IOnLongClickListener)context);
                                    playerLinearLayout.Visibility = ViewStates.Gone;
                                }
                                else if (post.State == Post.TypeOfState.Confirmed || post.Direction == Post.TypeOfDirection.Send)
                                {
                                    // Available locally
                                    if (!string.IsNullOrEmpty(post.ContentEncoding))
                                    {
                                        // The player is set up only when ContentEncoding is
                                        // present; otherwise this branch leaves the row as it is.
                                        playImageButton.SetImageResource(Resource.Drawable.audio_play_blue);
                                        playImageButton.Visibility = ViewStates.Visible;
                                        SeekBar audioPlayerSeekBar = view.FindViewById<SeekBar>(Resource.Id.audioPlayerSeekBar);
                                        audioPlayerSeekBar.Progress = 0;
                                        // The seek bar counts in milliseconds, so its maximum is
                                        // the clip duration and its position starts at 0.
                                        audioPlayerSeekBar.Max = post.AudioDurationInMs;
                                        audioPlayerSeekBar.Tag = adapterDataPosition.ToString();
                                        audioPlayerSeekBar.SetOnSeekBarChangeListener((SeekBar.IOnSeekBarChangeListener)context);
                                        // Shows elapsed over total time in minutes and seconds,
                                        // with seconds dropped rather than rounded. For example,
                                        // 83500 ms gives "00:00 / 01:23".
                                        view.FindViewById<TextView>(Resource.Id.audioLongTextView).Text = "00:00 / " + new System.TimeSpan(0, 0, 0, 0, post.AudioDurationInMs).ToString(@"mm\:ss");
                                        // A sent clip that is not yet confirmed shows the player
                                        // but cannot be scrubbed.
                                        audioPlayerSeekBar.Enabled = (post.State == Post.TypeOfState.Confirmed);
                                        audioBgFrameLayout.Tag = adapterDataPosition.ToString();
                                        audioBgFrameLayout.SetOnClickListener((View.IOnClickListener)context);
                                        audioBgFrameLayout.SetOnLongClickListener((View.IOnLongClickListener)context);
                                        playerLinearLayout.Visibility = ViewStates.Visible;
                                    }
                                }
                                else
                                {
                                    playImageButton.Visibility = ViewStates.Gone;
                                    playerLinearLayout.Visibility = ViewStates.Gone;
                                    audioBgFrameLayout.SetOnClickListener(null);
                                    audioBgFrameLayout.SetOnLongClickListener(null);
                                }
                                // Both the long and the short size labels get the size text; the
                                // short one is hidden for sent or confirmed clips.
                                view.FindViewById<TextView>(Resource.Id.fileSizeTextView).Text = post.FileSizeText;
                                TextView fileShortSizeTextView = view.FindViewById<TextView>(Resource.Id.fileShortSizeTextView);
                                fileShortSizeTextView.Text = post.FileSizeText;
                                if (post.Direction == Post.TypeOfDirection.Send || post.State == Post.TypeOfState.Confirmed)
                                    fileShortSizeTextView.Visibility = ViewStates.Gone;
                                else
                                    fileShortSizeTextView.Visibility = ViewStates.Visible;

                                LinearLayout statusBarLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.statusBarLinearLayout);
                                ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.audioProgressBar);
                                ImageButton cancelbutton = view.FindViewById<ImageButton>(Resource.Id.cancelImageButton);
                                // Voice rows use their own progress bar and cancel button IDs, but
                                // follow the same state order as pictures: in-progress states
                                // first, then a percentage for non-negative State.
                                if (post.State == Post.TypeOfState.UploadingToServer || post.State == Post.TypeOfState.DownloadingFile || post.State == Post.TypeOfState.Compressing)
                                {
                                    // In process of upload
                                    view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Visible;
                                    progressBar.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.SetOnClickListener(null);
                                    cancelbutton.Visibility = ViewStates.Visible;
                                    cancelbutton.Tag = adapterDataPosition.ToString();
                                    cancelbutton.SetOnClickListener((View.IOnClickListener)context);
                                }
                                else if (post.State >= 0)
                                {
                                    // In process of download
                                    progressBar.Visibility = ViewStates.Visible;
                                    // A non-negative State is drawn as the download percentage.
                                    progressBar.Progress = post.State;
                                    view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.SetOnClickListener(null);
                                    cancelbutton.Visibility = ViewStates.Visible;
                                    cancelbutton.Tag = adapterDataPosition.ToString();
                                    cancelbutton.SetOnClickListener((View.IOnClickListener)context);
                                }
                                else if (post.State == Post.TypeOfState.Confirmed)
                                {
                                    // Transfer completed
                                    view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                    progressBar.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.SetOnClickListener(null);
                                    cancelbutton.Visibility = ViewStates.Gone;
                                    cancelbutton.SetOnClickListener(null);
                                }
                                else if (post.State == Post.TypeOfState.UploadFailed)
                                {
                                    // Not transferred
                                    statusBarLinearLayout.Visibility = ViewStates.Visible;
                                    statusBarLinearLayout.Tag = adapterDataPosition.ToString();
                                    if (post.Direction == Post.TypeOfDirection.Send)
                                        view.FindViewById<ImageView>(Resource.Id.fileBarImageView).SetImageResource(Resource.Drawable.baseline_file_upload_black_18);
                                    else
                                        view.FindViewById<ImageView>(Resource.Id.fileBarImageView).SetImageResource(Resource.Drawable.baseline_file_download_black_18);
                                    statusBarLinearLayout.SetOnClickListener((View.IOnClickListener)context);
                                    view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                    progressBar.Visibility = ViewStates.Gone;
                                    cancelbutton.Visibility = ViewStates.Gone;
                                    cancelbutton.SetOnClickListener(null);
                                }
                                else if (post.State == Post.TypeOfState.NotAvailable)
                                {
                                    // Not available
                                    statusBarLinearLayout.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.SetOnClickListener(null);
                                    progressBar.Visibility = ViewStates.Gone;
                                    view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                    cancelbutton.Visibility = ViewStates.Gone;
                                }
                            }
                            else
                            {
                                // General File
                                if (!string.IsNullOrEmpty(post.ContentEncoding))
                                    view.FindViewById<TextView>(Resource.Id.filenameShortTextView).Text = post.ContentEncoding;
                                ImageView fileBgImageView = view.FindViewById<ImageView>(Resource.Id.fileBgImageView);
                                LinearLayout fileBgFrameLayout = view.FindViewById<LinearLayout>(Resource.Id.fileBgFrameLayout);
                                // The file icon follows the same rule as pictures: a download icon
                                // when NotAvailable, the file icon when confirmed or sent with
                                // ContentEncoding present, and hidden otherwise.
                                if (post.State == Post.TypeOfState.NotAvailable)
                                {
                                    // NotAvailable
                                    fileBgImageView.SetImageResource(Resource.Drawable.minidownload);
                                    fileBgImageView.Visibility = ViewStates.Visible;
                                    fileBgFrameLayout.Tag = adapterDataPosition.ToString();
                                    fileBgFrameLayout.SetOnClickListener((View.IOnClickListener)context);
                                    fileBgFrameLayout.SetOnLongClickListener((View.IOnLongClickListener)context);
                                }
                                else if (post.State == Post.TypeOfState.Confirmed || post.Direction == Post.TypeOfDirection.Send)
                                {
                                    // Available locally
                                    if (!string.IsNullOrEmpty(post.ContentEncoding))
                                    {
                                        // The same icon is used for every available general file,
                                        // whatever its extension.
                                        fileBgImageView.SetImageResource(Resource.Drawable.pppdf);
                                        fileBgImageView.Visibility = ViewStates.Visible;
                                        fileBgFrameLayout.Tag = adapterDataPosition.ToString();
                                        fileBgFrameLayout.SetOnClickListener((View.IOnClickListener)context);
                                        fileBgFrameLayout.SetOnLongClickListener((View.IOnLongClickListener)context);
                                    }
                                }
                                else
                                {
                                    fileBgImageView.Visibility = ViewStates.Gone;
                                    fileBgFrameLayout.SetOnClickListener(null);
                                    fileBgFrameLayout.SetOnLongClickListener(null);
                                }
                                // The extension is written to the main file name label, while the
                                // short label above takes ContentEncoding when it is present.
                                view.FindViewById<TextView>(Resource.Id.filenameTextView).Text = post.FileExtension;
                                LinearLayout statusBarLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.statusBarLinearLayout);
                                ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
                                TextView fileSizeTextView = view.FindViewById<TextView>(Resource.Id.fileSizeTextView);
                                ImageButton cancelbutton = view.FindViewById<ImageButton>(Resource.Id.cancelImageButton);
                                fileSizeTextView.Text = post.FileSizeText;
                                // Same status order as the picture branch: in-progress states,
                                // then percentage, then confirmed, failed and not available.
                                if (post.State == Post.TypeOfState.UploadingToServer || post.State == Post.TypeOfState.DownloadingFile || post.State == Post.TypeOfState.Compressing)
                                {
                                    // In process of upload
                                    view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Visible;
                                    progressBar.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.SetOnClickListener(null);
                                    fileSizeTextView.Visibility = ViewStates.Visible;
                                    cancelbutton.Visibility = ViewStates.Visible;
                                    cancelbutton.Tag = adapterDataPosition.ToString();
                                    cancelbutton.SetOnClickListener((View.IOnClickListener)context);
                                }
                                else if (post.State >= 0)
                                {
                                    // In process of download
                                    progressBar.Visibility = ViewStates.Visible;
                                    progressBar.Progress = post.State;
                                    view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.SetOnClickListener(null);
                                    fileSizeTextView.Visibility = ViewStates.Visible;
                                    cancelbutton.Visibility = ViewStates.Visible;
                                    cancelbutton.Tag = adapterDataPosition.ToString();
                                    cancelbutton.SetOnClickListener((View.IOnClickListener)context);
                                }
                                else if (post.State == Post.TypeOfState.Confirmed)
                                {
                                    // Transfer completed
                                    view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                    progressBar.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.SetOnClickListener(null);
                                    fileSizeTextView.Visibility = ViewStates.Gone;
                                    cancelbutton.Visibility = ViewStates.Gone;
                                    cancelbutton.SetOnClickListener(null);
                                }
                                else if (post.State == Post.TypeOfState.UploadFailed)
                                {
                                    // Not transferred
                                    statusBarLinearLayout.Visibility = ViewStates.Visible;
                                    statusBarLinearLayout.Tag = adapterDataPosition.ToString();
                                    if (post.Direction == Post.TypeOfDirection.Send)
                                        view.FindViewById<ImageView>(Resource.Id.fileBarImageView).SetImageResource(Resource.Drawable.baseline_file_upload_black_18);
                                    else
                                        view.FindViewById<ImageView>(Resource.Id.fileBarImageView).SetImageResource(Resource.Drawable.baseline_file_download_black_18);
                                    statusBarLinearLayout.SetOnClickListener((View.IOnClickListener)context);
                                    view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                    progressBar.Visibility = ViewStates.Gone;
                                    fileSizeTextView.Visibility = ViewStates.Visible;
                                    cancelbutton.Visibility = ViewStates.Gone;
                                    cancelbutton.SetOnClickListener(null);
                                }
                                else if (post.State == Post.TypeOfState.NotAvailable)
                                {
                                    // Not available
                                    statusBarLinearLayout.Visibility = ViewStates.Gone;
                                    statusBarLinearLayout.SetOnClickListener(null);
                                    progressBar.Visibility = ViewStates.Gone;
                                    fileSizeTextView.Visibility = ViewStates.Visible;
                                    cancelbutton.Visibility = ViewStates.Gone;
                                    view.FindViewById<ProgressBar>(Resource.Id.statusProgressBar).Visibility = ViewStates.Gone;
                                }
                            }
                            break;
                        }
                }
                // GetView already set the stamp through ResetContent; this repeat also refreshes
                // the time when this method alone is called on a row that has just become
                // confirmed.
                if (post.State == Post.TypeOfState.Confirmed)
                    ResetDateTimeStamp(view, adapterDataPosition);
                // The sent-status icon appears only on board types 1, 2, 4 and 5, and only for the
                // user's own confirmed posts.
                if (boardType == 1 || boardType == 2 || boardType == 4 || boardType == 5)
                {
                    if (post.PostedBy == currentUserId && post.State == Post.TypeOfState.Confirmed)
                        view.FindViewById<ImageView>(Resource.Id.messageStatusImageView).Visibility = ViewStates.Visible;
                    else
                        view.FindViewById<ImageView>(Resource.Id.messageStatusImageView).Visibility = ViewStates.Gone;
                }
                else
                {
                    view.FindViewById<ImageView>(Resource.Id.messageStatusImageView).Visibility = ViewStates.Gone;
                }
                // Posts limited to the board carry a visible label; on all others it is removed
                // from the layout.
                if (post.Visibility == Post.VisibilityType.BoardOnly)
                    view.FindViewById<TextView>(Resource.Id.privateTextView).Visibility = ViewStates.Visible;
                else
                    view.FindViewById<TextView>(Resource.Id.privateTextView).Visibility = ViewStates.Gone;
                // Called last so the rating button matches the final state set above, for example
                // once a sent post becomes confirmed.
                ResetRattingButtion(view, adapterDataPosition);
            }
        }
    }
}
