using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace SeldeMex
{
    /// <summary>
    /// An ImageView for one photo of the gallery; its PhotoViewAttacher reports where the photo is
    /// drawn, so the pager can tell a zoomed photo from one that fits.
    /// </summary>
    public class PhotoView : ImageView
    {
        readonly PhotoViewAttacher attacher;

        public PhotoView(Context context) : this(context, null)
        {
        }

        public PhotoView(Context context, IAttributeSet attr) : base(context, attr)
        {
            attacher = new PhotoViewAttacher(this);
        }

        public void SetOnMatrixChangeListener(PhotoViewAttacher.IOnMatrixChangedListener listener)
        {
            attacher.SetOnMatrixChangeListener(listener);
        }

        public override void SetImageBitmap(Bitmap bm)
        {
            base.SetImageBitmap(bm);
            attacher.Update();
        }
    }
}
