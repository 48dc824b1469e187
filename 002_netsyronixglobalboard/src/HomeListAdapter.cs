using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SeldeMex;

namespace net.syronix.globalboard
{
    /// <summary>
    /// The boards of one home tab, newest post first; each row carries the board id, unread count
    /// and role in hidden views that BoardListFragment reads.
    /// </summary>
    public class HomeListAdapter : BaseAdapter<BoardQuickDetail>
    {
        readonly HomeTab activity;
        readonly Context context;
        List<BoardQuickDetail> boards = new List<BoardQuickDetail>();

        public bool IsDataLoadedAtLeastOnce { get; private set; }

        public HomeListAdapter(HomeTab activity, Context context)
        {
            this.activity = activity;
            this.context = context;
        }

        /// <summary>
        /// Loads the boards of a tab (BoardListFragment.SEARCH_*: -1 all, else the board type),
        /// those whose name contains searchText when one is given. The type is read from UserRole,
        /// the copy that acquiring a posting right or ownership updates.
        /// </summary>
        public void UpdateBoardList(int searchTab, string searchText)
        {
            string query = "select ID, Key, UserRole as Type, Dn, UnreadCount, LastPostAt, LastPostExcerpt, LastPostQuickDetailId, AccessType from Board where (? = -1 or UserRole = ?)";
            List<object> args = new List<object> { searchTab, searchTab };
            if (!string.IsNullOrEmpty(searchText))
            {
                query += " and Dn like ?";
                args.Add("%" + searchText + "%");
            }
            query += " order by LastPostQuickDetailId desc, Dn";
            boards = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock).QueryRecords<BoardQuickDetail>(query, args.ToArray());
            IsDataLoadedAtLeastOnce = true;
            NotifyDataSetChanged();
        }

        public void RemoveBoard(string key)
        {
            boards.RemoveAll(b => b.Key == key);
        }

        public void InsertBoard(BoardQuickDetail board)
        {
            boards.Insert(0, board);
        }

        public void RelocateItem(int from, int to)
        {
            BoardQuickDetail board = boards[from];
            boards.RemoveAt(from);
            boards.Insert(to, board);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override BoardQuickDetail this[int index]
        {
            get { return boards[index]; }
        }

        public override int Count
        {
            get { return boards.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.HomeListCell, null);
            LoadView(view, position);
            return view;
        }

        public void LoadView(View row, int position)
        {
            BoardQuickDetail b = boards[position];
            row.FindViewById<TextView>(Resource.Id.lookup1).Text = b.Key;
            TextView unread = row.FindViewById<TextView>(Resource.Id.tvUnreadCount);
            unread.Text = b.TotalUnread.ToString();
            unread.Visibility = b.TotalUnread > 0 ? ViewStates.Visible : ViewStates.Gone;
            TextView role = row.FindViewById<TextView>(Resource.Id.textBoardRole);
            role.Text = b.Type.ToString();
            // Boards created here store "pr"/"pu", boards read from the server "Private"/"Public".
            role.Tag = b.AccessType == "Private" || b.AccessType == SeldeMex.Global.BAPrivate ? SeldeMex.Global.BAPrivate : SeldeMex.Global.BAPublic;
            row.FindViewById<TextView>(Resource.Id.tvBoardName).Text = b.Dn;
            row.FindViewById<TextView>(Resource.Id.tvLatestPostLine).Text = b.LatestPostLine;
            // The time of the newest post marks a board that has posts on this device.
            TextView state = row.FindViewById<TextView>(Resource.Id.tvNotificationState);
            state.Visibility = b.LatestPostId != 0 ? ViewStates.Visible : ViewStates.Gone;
            state.Text = b.LatestPostId != 0 ? b.LatestPostDatetime.ToLocalTime().ToString("dd-MMM HH:mm") : string.Empty;
            SetProfileThumbnailImage(row, b.Key);
        }

        public void SetProfileThumbnailImage(View row, string boardId)
        {
            ImageView image = row.FindViewById<ImageView>(Resource.Id.imgBoard);
            string imgPath = System.IO.Path.Combine(MainApp.INST.SPBoardProfileTnImagesPath, boardId);
            Bitmap bitmap = File.Exists(imgPath) ? BitmapFactory.DecodeFile(imgPath) : null;
            if (bitmap != null)
                image.SetImageBitmap(bitmap);
            else
                image.SetImageResource(Resource.Mipmap.board__btn_logo);
        }
    }
}
