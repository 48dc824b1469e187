/*
 * Shows a directory listing in a ListView: the caller passes FileInfoHolder entries to
 * AddDirectoryContent, which replaces the whole list, and GetView draws each one. Folders show a
 * folder icon and no size; files show their extension text and a readable size in bytes, KB or MB.
 * The indexer and GetFileInfo both return the entry at a row position, for use by click handlers.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.OS;
using Java.IO;
using Android.Webkit;

namespace net.syronix.globalboard
{
    public class FileListAdapter : BaseAdapter<FileInfoHolder>
    {
        private readonly Activity ctx;
        private List<FileInfoHolder> fileList;

        public FileListAdapter(Activity context)
        {
            ctx = context;
            fileList = new List<FileInfoHolder>();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override FileInfoHolder this[int index]
        {
            get { return fileList[index]; }
        }

        public override int Count
        {
            get { return fileList.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycled cells may come from the other kind of entry, so both branches below set
            // every visibility explicitly.
            View view = (convertView != null) ? convertView : ctx.LayoutInflater.Inflate(Resource.Layout.FileListCell, null);
            TextView tvSize = view.FindViewById<TextView>(Resource.Id.fileSize);
            TextView tvName = view.FindViewById<TextView>(Resource.Id.fileName);
            tvName.Text = fileList[position].Name;
            if (fileList[position].IsDir)
            {
                view.FindViewById<ImageView>(Resource.Id.imgDirIcon).SetImageDrawable(ctx.Resources.GetDrawable(Resource.Drawable.Folder));
                view.FindViewById<ImageView>(Resource.Id.imgDirIcon).Visibility = ViewStates.Visible;
                view.FindViewById<TextView>(Resource.Id.fileExtensionTV).Visibility = ViewStates.Gone;
                tvSize.Visibility = ViewStates.Gone;
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.fileExtensionTV).Text = fileList[position].Extension;
                view.FindViewById<TextView>(Resource.Id.fileExtensionTV).Visibility = ViewStates.Visible;
                view.FindViewById<ImageView>(Resource.Id.imgDirIcon).Visibility = ViewStates.Gone;
                // Sizes below 1024 show as bytes, below 1048576 as whole KB by integer division,
                // and larger ones as MB to two decimals. For example, 1500 gives "1 KB" and
                // 3500000 gives "3.34 MB".
                if (fileList[position].Size < 1024)
                {
                    tvSize.Text = fileList[position].Size + " bytes";
                }
                else if (fileList[position].Size < 1048576)
                {
                    tvSize.Text = (fileList[position].Size / 1024) + " KB";
                }
                else
                {
                    tvSize.Text = ((double)fileList[position].Size / (1024 * 1024)).ToString("#.##") + " MB";
                }
                tvSize.Visibility = ViewStates.Visible;
            }
            return view;
        }

        public FileInfoHolder GetFileInfo(int position)
        {
            return fileList[position];
        }

        public void AddDirectoryContent(List<FileInfoHolder> dirContents)
        {
            fileList.Clear();
            // A non-empty list notifies a change; an empty one calls NotifyDataSetInvalidated,
            // which tells the view that the data is no longer valid.
            if (dirContents.Count > 0)
            {
                foreach (var i in dirContents)
                {
                    fileList.Add(i);
                }
                NotifyDataSetChanged();
            }
            else
            {
                NotifyDataSetInvalidated();
            }
        }

    }

    /// <summary>
    /// Plain data for one row. Size and Extension are shown only when IsDir is false.
    /// </summary>
    public class FileInfoHolder
    {
        public bool IsDir;
        public string Name;
        public string Path;
        public long Size;
        public string Extension;
    }
}
