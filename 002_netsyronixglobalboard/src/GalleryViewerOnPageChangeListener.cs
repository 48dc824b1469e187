/*
 * Passes each newly selected page index to the GalleryViewer's OnPhotoChanged.
 */
using Android.Support.V4.View;

namespace net.syronix.globalboard {
   public class GalleryViewerOnPageChangeListener : ViewPager.SimpleOnPageChangeListener {
		private readonly GalleryViewer viewer;
		public GalleryViewerOnPageChangeListener(GalleryViewer v) { viewer = v; }

		public override void OnPageSelected(int position) {
			viewer.OnPhotoChanged(position);
		}
	}
}
