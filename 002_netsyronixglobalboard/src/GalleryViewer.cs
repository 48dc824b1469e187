using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using SeldeMex;

namespace net.syronix.globalboard
{
    /// <summary>
    /// Board types whose photos show who posted them.
    /// </summary>
    public enum GbBoardType
    {
        GlobalBoard = 1,
        TopicBoard = 2
    }

    /// <summary>
    /// One photo of the gallery and the page that shows it, if that page exists.
    /// </summary>
    public class PhotoFragmentData
    {
        /// <summary>
        /// Null until the pager has created the page for this photo.
        /// </summary>
        public PhotoViewerFragment Fragment { get; set; }
        /// <summary>
        /// OnPhotoChanged passes this to SetMenuState, so it decides whether saving is offered for
        /// this photo.
        /// </summary>
        public bool IsActive { get; set; }
        public string LocalFileName { get; set; }
        public string PostedBy { get; set; }
        public string PostedByUser { get; set; }
        public DateTime PostedAt { get; set; }
    }

    /// <summary>
    /// The board's photos that are on this device, one a page, opened at the tapped one; the shown
    /// photo can be saved to the gallery folder.
    /// </summary>
    [Activity(Label = "Photos", Theme = "@style/Theme.AppTheme", ParentActivity = typeof(BoardPosts))]
    public class GalleryViewer : AppCompatActivity
    {
        public List<PhotoFragmentData> Fragments { get; private set; }
        public int BoardType { get; private set; }
        public string ImageRootPath { get; private set; }
        public bool IsZoomEnabled { get; set; } = true;
        public int CurrentPhotoIndex { get; private set; }
        public int ScreenWidth { get; private set; }
        public int ScreenHeight { get; private set; }
        public GalleryViewPager PhotoPager { get; private set; }

        string boardId;
        IMenu menu;
        bool menuState;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            boardId = Intent.GetStringExtra("boardId");
            // A missing extra gives 0, which then matches no photo.
            int postId = Intent.GetIntExtra("postId", 0);
            DAL dal = new DAL(MainApp.INST.LoggedInUserId, MainApp.INST.DbLock);
            BoardType = dal.GetItem<Board>(boardId).Type;
            // Each board's photos live in their own folder under the post-images path.
            ImageRootPath = System.IO.Path.Combine(MainApp.INST.SPBoardPostImagesPath, boardId);
            // The photos the list shows as available: sent ones and those received in full.
            List<PostGalleryDetail> photos = dal.QueryRecords<PostGalleryDetail>("select ID, LocalImageFileName, PostedAt, PostedBy, PostedByUser from Post where BoardId = ? and Type = ? and IsDeleted = 0 and (State = ? or Direction = ?) order by ID ASC",
                boardId, Post.TypeOfPost.Image, Post.TypeOfState.Confirmed, Post.TypeOfDirection.Send);
            // Keeps the query's ID order, so an index in Fragments equals a page index of the
            // pager.
            Fragments = photos.Select(p => new PhotoFragmentData { LocalFileName = p.LocalImageFileName, PostedBy = p.PostedBy, PostedByUser = p.PostedByUser, PostedAt = p.PostedAt }).ToList();
            // A post not in the list gives -1 from FindIndex, so the viewer opens at the first
            // photo (index 0).
            CurrentPhotoIndex = Math.Max(0, photos.FindIndex(p => p.ID == postId));

            // Read once at creation; a later change of screen size is not picked up.
            ScreenWidth = Resources.DisplayMetrics.WidthPixels;
            ScreenHeight = Resources.DisplayMetrics.HeightPixels;

            // The layout and adapter are set up only after Fragments is filled, because the
            // adapter reads it through Viewer.
            SetContentView(Resource.Layout.gallery_viewer);
            PhotoPager = FindViewById<GalleryViewPager>(Resource.Id.galleryPager);
            PhotoPager.Adapter = new GalleryPagerAdapter(SupportFragmentManager) { Viewer = this };
            PhotoPager.AddOnPageChangeListener(new GalleryViewerOnPageChangeListener(this));
            PhotoPager.SetPageTransformer(true, new DepthPageTransformer());
            PhotoPager.CurrentItem = CurrentPhotoIndex;
        }

        public void OnPhotoChanged(int position)
        {
            CurrentPhotoIndex = position;
            // The page index is also the index into Fragments, per the ordering above.
            SetMenuState(Fragments[position].IsActive);
        }

        /// <summary>
        /// Saving is offered only while the shown photo has loaded.
        /// </summary>
        public void SetMenuState(bool state)
        {
            // Kept so OnCreateOptionsMenu can apply it if the menu is created after the first page
            // change.
            menuState = state;
            // The menu may not exist yet; the saved state is applied when it is created.
            menu?.FindItem(Resource.Id.mnuSaveImage)?.SetEnabled(state);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.gallery_menu, menu);
            this.menu = menu;
            SetMenuState(menuState);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    break;
                case Resource.Id.mnuSaveImage:
                    // Saves the photo of the page shown, as tracked by OnPhotoChanged.
                    if (Imaging.SaveImageToGallery(boardId, Fragments[CurrentPhotoIndex].LocalFileName))
                        Toast.MakeText(this, "Saved to the gallery.", ToastLength.Short).Show();
                    else
                        Toast.MakeText(this, "Couldn't save the photo.", ToastLength.Short).Show();
                    break;
            }
            return true;
        }
    }
}
