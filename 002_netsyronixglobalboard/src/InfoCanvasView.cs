/*
 * A scroll view that paints two caller-built paths on top of its normal content: InfoPath as an
 * outline and InfoArrow as a filled shape, both in the highlight text colour. Callers fill the
 * public paths and invalidate the view. OnDraw renders the paths after the base drawing, and
 * ClearCanvas empties only the outline, leaving InfoArrow as it is.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System.IO;

using Android.Graphics;
using Android.Views.Animations;

using SeldeMex;

namespace net.syronix.globalboard
{
	public class InfoCanvasView : Android.Widget.ScrollView
	{
		public Android.Graphics.Path InfoPath;
		public Android.Graphics.Path InfoArrow;
		private Paint mPaintPath, mPaintArrow;

		public InfoCanvasView (Context context)
			: base (context)
		{
			Initialize ();
		}

		public InfoCanvasView (Context context, Android.Util.IAttributeSet attrs)
			: base (context, attrs)
		{
			Initialize ();
		}

		public InfoCanvasView (Context context, Android.Util.IAttributeSet attrs, int defStyle)
			: base (context, attrs, defStyle)
		{
			Initialize ();
		}

		/// <summary>
		/// All three constructors call this, so every way of creating or inflating the view gets
		/// the same paths and paints. Both paints get a 2dp stroke, which is 6 pixels at a display
		/// density of 3.
		/// </summary>
		void Initialize ()
		{         
			InfoPath = new Android.Graphics.Path ();
			InfoArrow = new Android.Graphics.Path ();
			mPaintPath = new Paint ();
			mPaintPath.AntiAlias = true;
			mPaintPath.Color = this.Resources.GetColor(Resource.Color.text_color_highlight);
			mPaintPath.SetStyle (Paint.Style.Stroke);
			mPaintPath.StrokeJoin = Paint.Join.Bevel;

			mPaintArrow = new Paint ();
			mPaintArrow.AntiAlias = true;
			mPaintArrow.Color = this.Resources.GetColor(Resource.Color.text_color_highlight);
			mPaintArrow.SetStyle (Paint.Style.Fill);
			mPaintArrow.StrokeJoin = Paint.Join.Bevel;

			// If the dip conversion throws, the stroke falls back to 2 raw pixels.
			float strokeWidth = 2;
			try {
				strokeWidth = Android.Util.TypedValue.ApplyDimension (Android.Util.ComplexUnitType.Dip, 2, this.Resources.DisplayMetrics);
			} catch (Exception e) {
			}
			mPaintPath.StrokeWidth = strokeWidth;
			mPaintArrow.StrokeWidth = strokeWidth;

		}

		protected override void OnDraw (Canvas canvas)
		{
			base.OnDraw (canvas);
			canvas.DrawPath (InfoPath, mPaintPath);
			canvas.DrawPath (InfoArrow, mPaintArrow);
		}

		public void ClearCanvas(){
			this.InfoPath.Reset ();
			this.Invalidate ();
		}



	}
}
