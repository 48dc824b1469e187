/*
 * Fades and shrinks pages in a ViewPager as they move right of centre, while pages at or left of
 * centre slide normally and pages fully off screen are hidden.
 */
using Java.Lang;

using Android.Support.V4.View;
using Android.Views;

namespace net.syronix.globalboard
{
	public class DepthPageTransformer : Java.Lang.Object, ViewPager.IPageTransformer
	{
		private const float MIN_SCALE = 0.75f;

		public void TransformPage( View page, float position )
		{
			int pageWidth = page.Width;

			if ( position < -1f )
			{
				page.Alpha = 0;
			}
			else if ( position <= 0f )
			{
				page.Alpha = 1f;
				page.TranslationX = 0f;
				page.ScaleX = 1f;
				page.ScaleY = 1f;
			}
			else if ( position <= 1f )
			{
				page.Alpha = 1f - position;
				page.TranslationX = pageWidth * -position;

				// Scale runs from 1 at position 0 to MIN_SCALE at position 1; at 0.5 it is 0.75 +
				// 0.5 * 0.25 = 0.875, with alpha 0.5 and a shift of half the page width left.
				float scale = MIN_SCALE + ( 1f - System.Math.Abs( position ) ) * ( 1f - MIN_SCALE );
				page.ScaleX = scale;
				page.ScaleY = scale;
			}
			else
			{
				page.Alpha = 0;
			}
		}
	}
}
