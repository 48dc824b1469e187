/*
 * Photo gallery paging: GalleryPagerAdapter creates one PhotoViewerFragment per entry in the
 * GalleryViewer activity's Fragments list, and each page links itself into its PhotoFragmentData
 * entry while its view exists. A page decodes its image file asynchronously, marks its entry
 * active or inactive, and, if it is the current page, enables or disables the activity's menu.
 * MatrixChangeListener watches the zoomed image bounds and turns pager swiping off while the
 * picture is larger than the screen, so panning does not flip pages.
 */
using System;
using System.Linq;
using System.IO;
using Windows.Data.Json;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V4.View;
using Android.Support.V4.App;

using SeldeMex;

namespace net.syronix.globalboard
{
    public class GalleryPagerAdapter : FragmentStatePagerAdapter
    {
        public GalleryViewer Viewer { get; set; }

        public GalleryPagerAdapter(Android.Support.V4.App.FragmentManager fm) : base(fm)
        {
        }

        public override int Count
        {
            get
            {
                // Viewer must be set before the pager asks for a count; the page count follows the
                // length of the activity's list.
                return this.Viewer.Fragments.Count;
            }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // Pages hold only their index, and read everything else from the activity's list by
            // that index.
            return new PhotoViewerFragment { Position = position };
        }

        public override int GetItemPosition(Java.Lang.Object objectValue)
        {
            // Returning PositionNone makes the pager rebuild every page whenever the data set
            // changes, so removed or reordered photos are not shown by old pages.
            return PositionNone;
        }
    }

    public class PhotoViewerFragment : Android.Support.V4.App.Fragment
    {
        View view = null;
        public PhotoView imgView = null;
        ProgressBar pbImgView = null;
        public int Position { get; set; }
        /// <summary>
        /// When set, OnDestroy leaves the entry's Fragment link alone, since the entry at Position
        /// may no longer belong to this page.
        /// </summary>
        public bool Deleted { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            (Activity as GalleryViewer).Fragments[Position].Fragment = this;
            Deleted = false;

            base.OnCreateView(inflater, container, savedInstanceState);
            view = inflater.Inflate(Resource.Layout.ph_gallery_pg_content_item, container, false);

            imgView = view.FindViewById<PhotoView>(Resource.Id.g_photo_view);
            // The image stays hidden and the spinner shows until ResetImage finishes.
            imgView.Visibility = ViewStates.Invisible;

            pbImgView = view.FindViewById<ProgressBar>(Resource.Id.pb_photo_view);
            pbImgView.Visibility = ViewStates.Visible;

            imgView.SetOnMatrixChangeListener(new MatrixChangeListener(this));
            // Not awaited: the view is returned while decoding continues. fromCreate keeps
            // ResetImage from disposing a drawable, as none is set yet.
            this.ResetImage(true);
            SetDetails();
            return view;
        }

        public override void OnDestroy()
        {
            if (!Deleted) (Activity as GalleryViewer).Fragments[Position].Fragment = null;
            base.OnDestroy();

            //If I don't do this, images were not getting released every time from memory.
            if (imgView != null)
            {
                imgView.Drawable?.Dispose();
                imgView.Dispose();
                imgView = null;
            }

            if (view != null)
            {
                view.Dispose();
                view = null;
            }
        }

        public void SetZoomable(bool flag)
        {
            if (imgView != null)
            {
                // Zoom is on only when this page holds a loaded photo and the caller allows it.
                imgView.Enabled = (Activity as GalleryViewer).Fragments[Position].IsActive && flag;
            }
        }

        void SetDetails()
        {
            PhotoFragmentData fd = (Activity as GalleryViewer).Fragments[Position];
            // Global and topic boards name the poster, or "Me" for the signed-in user; other board
            // types show only the local time, in dd-MMM HH:mm form.
            if ((Activity as GalleryViewer).BoardType == (int)GbBoardType.GlobalBoard || (Activity as GalleryViewer).BoardType == (int)GbBoardType.TopicBoard)
            {
                if (fd.PostedBy == MainApp.INST.LoggedInUserId)
                {
                    view.FindViewById<TextView>(Resource.Id.pvf_txtDetails).Text = "By Me, " + fd.PostedAt.ToLocalTime().ToString("dd-MMM HH:mm");
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.pvf_txtDetails).Text = "By " + fd.PostedByUser + ", " + fd.PostedAt.ToLocalTime().ToString("dd-MMM HH:mm");
                }
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.pvf_txtDetails).Text = fd.PostedAt.ToLocalTime().ToString("dd-MMM HH:mm");
            }
        }


        /// <summary>
        /// Loads the photo for this page from the viewer's image folder. A missing file name or
        /// file, or a failed decode, shows the removed placeholder and marks the page inactive,
        /// which also disables zoom and the menu.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ResetImage(bool fromCreate = false)
        {
            PhotoFragmentData fragData = (Activity as GalleryViewer).Fragments[Position];

            if (imgView != null)
            {
                // On a reload the previous drawable is disposed before a new image replaces it.
                if (!fromCreate) imgView.Drawable?.Dispose();

                if (string.IsNullOrEmpty(fragData.LocalFileName))
                {
                    fragData.IsActive = false;
                    imgView.SetImageResource(Resource.Drawable.item_removed);
                    imgView.Enabled = false;
                }
                else
                {
                    string imgPath = System.IO.Path.Combine((Activity as GalleryViewer).ImageRootPath, fragData.LocalFileName);
                    if (!string.IsNullOrEmpty(imgPath) && System.IO.File.Exists(imgPath))
                    {
                        using (Bitmap bmp = await BitmapFactory.DecodeFileAsync(imgPath))
                        {
                            // Rechecked after the await because OnDestroy may have cleared imgView
                            // during decoding.
                            if (imgView != null)
                            {
                                if (bmp != null)
                                {
                                    fragData.IsActive = true;
                                    imgView.SetImageBitmap(bmp);

                                    // Zoom then follows the activity's current setting.
                                    imgView.Enabled = (Activity as GalleryViewer).IsZoomEnabled;
                                }
                                else
                                {
                                    fragData.IsActive = false;
                                    imgView.SetImageResource(Resource.Drawable.item_removed);
                                    imgView.Enabled = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        fragData.IsActive = false;
                        imgView.SetImageResource(Resource.Drawable.item_removed);
                        imgView.Enabled = false;
                    }
                }

                // The page may have been destroyed or detached while the decode was awaited.
                if (imgView == null || Activity == null)
                    return false;

                imgView.Visibility = ViewStates.Visible;
                pbImgView.Visibility = ViewStates.Gone;

                // Only the page currently on screen drives the menu state.
                if ((Activity as GalleryViewer).CurrentPhotoIndex == Position)
                {
                    (Activity as GalleryViewer).SetMenuState(fragData.IsActive);
                }
            }
            return true;
        }
    }

    class MatrixChangeListener : PhotoViewAttacher.IOnMatrixChangedListener
    {
        PhotoViewerFragment fragment;

        public MatrixChangeListener(PhotoViewerFragment frag)
        {
            this.fragment = frag;
        }

        /// <summary>
        /// A slack of 5 lets a fitted image with rounding error still count as fitting. Example:
        /// with a screen width of 1080, a 1084-wide rectangle keeps swiping on, while 1086 turns it
        /// off.
        /// </summary>
        public void OnMatrixChanged(RectF rect)
        {
            var galleryAct = fragment.Activity as GalleryViewer;
            if (rect.Width() <= galleryAct.ScreenWidth + 5 && rect.Height() <= galleryAct.ScreenHeight + 5)
            {
                galleryAct.PhotoPager.IsSwipeEnabled = true;
            }
            else
            {
                galleryAct.PhotoPager.IsSwipeEnabled = false;
            }
        }
    }
}
