/*
 * A ViewPager whose swiping can be turned off through IsSwipeEnabled, which every constructor sets
 * to true. When it is false, both touch methods return false without calling the base pager, so
 * swipes are neither handled nor intercepted.
 */
using Android.Support.V4.View;
using System;

namespace net.syronix.globalboard {
	public class GalleryViewPager : ViewPager {
		public bool IsSwipeEnabled { get; set; }

		public GalleryViewPager(Android.Content.Context context) : base(context) {
			this.IsSwipeEnabled = true;
		}

		public GalleryViewPager(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) {
			this.IsSwipeEnabled = true;
		}

		public GalleryViewPager(IntPtr javaReference, Android.Runtime.JniHandleOwnership ownership) : base(javaReference, ownership) {
			this.IsSwipeEnabled = true;
		}

		/// <summary>
		/// Any exception from the base handler is swallowed, and the touch is reported as not
		/// handled.
		/// </summary>
		public override bool OnTouchEvent(Android.Views.MotionEvent e) {
			try {
				return this.IsSwipeEnabled ? base.OnTouchEvent(e) : false;
			} catch (Exception) { }
			return false;
		}

		/// <summary>
		/// Returning false here lets touches pass through to the child page views.
		/// </summary>
		public override bool OnInterceptTouchEvent(Android.Views.MotionEvent ev) {
			try {
				return this.IsSwipeEnabled ? base.OnInterceptTouchEvent(ev) : false;
			} catch (Exception) { }
			return false;
		}
	}
}
