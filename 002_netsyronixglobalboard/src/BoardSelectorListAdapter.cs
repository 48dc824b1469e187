/*
 * Fills a board picker from the local database with boards of types 1 and 2, ordered by display
 * name. Each row shows the board's name, a thumbnail read from disk (or the default logo) and a
 * card background chosen by board type. Count stays zero until UpdateBoardList has run, and that
 * call is what fills the list and redraws it.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.IO;
using SeldeMex;

namespace net.syronix.globalboard
{
    public class BoardSelectorListAdapter : BaseAdapter<BoardQuickDetail>
    {
        /// <summary>
        /// Opened for the logged-in user with the app's shared database lock, and used for every
        /// refresh.
        /// </summary>
        private DAL dal;
        private readonly Activity context;
        private List<BoardQuickDetail> boards;

        public BoardSelectorListAdapter(Activity context)
        {
            this.context = context;
            dal = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
            boards = new List<BoardQuickDetail>();
        }

        public void UpdateBoardList()
        {
            // Types 1 and 2 are formatted into the SQL as literals, so the query never takes user
            // input.
            string query = String.Format("select Key, Type, Dn from Board where Type = {0} or Type = {1} order by Dn ASC", 1, 2);
            boards.Clear();
            // The list is replaced by the query result; the Clear above only empties the previous
            // list.
            boards = dal.QueryRecords<BoardQuickDetail>(query);

            // Without this the ListView would keep drawing the old rows and the old Count.
            NotifyDataSetChanged();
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
            // Recycled cells are reused, so every part of the cell below is set again on each
            // call.
            View view = (convertView != null) ? convertView : context.LayoutInflater.Inflate(Resource.Layout.BoardSelectorListCell, null);
            var b = boards[position];
            view.FindViewById<TextView>(Resource.Id.tvBoardName).Text = b.Dn;

            // Thumbnails are stored one file per board, named after the board Key, in the
            // thumbnail folder.
            var imgPath = System.IO.Path.Combine(MainApp.INST.SPBoardProfileTnImagesPath, b.Key);
            if (File.Exists(imgPath))
            {
                // DecodeFile returns null for a file it cannot decode, and that case falls back to
                // the logo like a missing file.
                var imgBitmap = BitmapFactory.DecodeFile(imgPath);
                if (imgBitmap != null)
                    view.FindViewById<ImageView>(Resource.Id.imgBoard).SetImageBitmap(imgBitmap);
                else
                    view.FindViewById<ImageView>(Resource.Id.imgBoard).SetImageResource(Resource.Mipmap.board__btn_logo);
            }
            else
            {
                view.FindViewById<ImageView>(Resource.Id.imgBoard).SetImageResource(Resource.Mipmap.board__btn_logo);
            }

            // With the query above only types 1 and 2 reach this switch; the other cases apply to
            // any other types the list holds.
            switch (b.Type)
            {
                case 1:
                    view.FindViewById<View>(Resource.Id.cardInnerLayout).SetBackgroundResource(Resource.Drawable.my_bookmark_dialog_topshadow);
                    break;
                case 2:
                    view.FindViewById<View>(Resource.Id.cardInnerLayout).SetBackgroundResource(Resource.Drawable.bookmark_card_bg);
                    break;
                case 3:
                    view.FindViewById<View>(Resource.Id.cardInnerLayout).SetBackgroundResource(Resource.Drawable.other_bookmark_dialog_topshadow);
                    break;
                case 4:
                case 5:
                    view.FindViewById<View>(Resource.Id.cardInnerLayout).SetBackgroundResource(Resource.Drawable.footer_bar);
                    break;
            }

            return view;
        }
    }
}
