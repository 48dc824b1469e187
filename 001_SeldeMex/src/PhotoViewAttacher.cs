using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;

namespace SeldeMex
{
    /// <summary>
    /// Works out where an ImageView's photo is drawn (fitted into the view, centred) and tells a
    /// listener each time that changes.
    /// </summary>
    public class PhotoViewAttacher
    {
        public interface IOnMatrixChangedListener
        {
            void OnMatrixChanged(RectF rect);
        }

        readonly ImageView imageView;
        IOnMatrixChangedListener matrixChangeListener;

        public PhotoViewAttacher(ImageView imageView)
        {
            this.imageView = imageView;
        }

        public void SetOnMatrixChangeListener(IOnMatrixChangedListener listener)
        {
            matrixChangeListener = listener;
        }

        /// <summary>
        /// Called after the photo changed.
        /// </summary>
        public void Update()
        {
            RectF rect = GetDisplayRect();
            // The listener is not called while there is no bitmap or the bitmap has no size.
            if (rect != null && matrixChangeListener != null)
                matrixChangeListener.OnMatrixChanged(rect);
        }

        RectF GetDisplayRect()
        {
            BitmapDrawable drawable = imageView.Drawable as BitmapDrawable;
            // This check also keeps the divisions below from dividing by a zero width or height.
            if (drawable == null || drawable.IntrinsicWidth <= 0 || drawable.IntrinsicHeight <= 0)
                return null;
            // The smaller scale fits the whole picture and may enlarge it. For example, a 400x200
            // bitmap in a 300x300 view scales by 0.75 to 300x150, giving the rect (0, 75, 300,
            // 225). Before layout the view is 0x0, so the rect is a point at (0, 0).
            float fit = Math.Min((float)imageView.Width / drawable.IntrinsicWidth, (float)imageView.Height / drawable.IntrinsicHeight);
            float width = drawable.IntrinsicWidth * fit;
            float height = drawable.IntrinsicHeight * fit;
            return new RectF
            {
                Left = (imageView.Width - width) / 2,
                Top = (imageView.Height - height) / 2,
                Right = (imageView.Width + width) / 2,
                Bottom = (imageView.Height + height) / 2
            };
        }
    }
}
