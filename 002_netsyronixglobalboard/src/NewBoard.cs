/*
 * Shows a dialog-themed choice of four board kinds and returns the pick to whichever activity
 * started it, then closes. Each button handler writes a result intent with a numeric "command"
 * extra and finishes, so only one choice is ever returned. Screen orientation is locked while the
 * dialog is resumed and released when it stops. PostBackground is a plain holder for a
 * background's type, resource, margins and colours, with derived total margins.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Util;
using Android.Graphics;

using Android.Text;
using Android.Text.Method;

using SeldeMex;
using Android.Support.V7.App;

namespace net.syronix.globalboard
{
	[Activity( Label = "NewBoard", Theme = "@style/Theme.CustomDialog" )]
	public class NewBoard : AppCompatActivity
	{
		protected override void OnCreate( Bundle savedInstanceState )
		{
			base.OnCreate( savedInstanceState );

			SetContentView( Resource.Layout.NewBoard );

			var button = FindViewById<Button>( Resource.Id.btnUnpublishedBoar );
			// Clearing the transformation method drops any default text transformation, so the
			// label shows exactly as written in the layout.
			button.TransformationMethod = ( ITransformationMethod )null;
			button.Click += ( b, c ) =>
			{
				var intent = new Intent();
				// Commands 1 through 4 map to the four buttons in layout order, and the caller
				// reads this number from the result to tell which was pressed.
				intent.PutExtra( "command", 1 );
				this.SetResult( Result.Ok, intent );
				this.Finish();
				return;
			};

			button = FindViewById<Button>( Resource.Id.btnRecentlyBoard );
			button.TransformationMethod = ( ITransformationMethod )null;
			button.Click += ( b, c ) =>
			{
				var intent = new Intent();
				intent.PutExtra( "command", 2 );
				this.SetResult( Result.Ok, intent );
				this.Finish();
				return;
			};

			button = FindViewById<Button>( Resource.Id.btnTextBoard );
			button.TransformationMethod = ( ITransformationMethod )null;
			button.Click += ( b, c ) =>
			{
				var intent = new Intent();
				intent.PutExtra( "command", 3 );
				this.SetResult( Result.Ok, intent );
				this.Finish();
				return;
			};

			button = FindViewById<Button>( Resource.Id.btnImageBoard );
			button.TransformationMethod = ( ITransformationMethod )null;
			button.Click += ( b, c ) =>
			{
				var intent = new Intent();
				intent.PutExtra( "command", 4 );
				this.SetResult( Result.Ok, intent );
				this.Finish();
				return;
			};
		}
		protected override void OnResume()
		{
			base.OnResume();
			// Locked on every resume and released in OnStop, so the lock and release stay paired
			// across each visible period.
			Global.LockScreenOrientation( this );
		}
		protected override void OnStop()
		{
			Global.ReleaseScreenOrientationLock( this );
			base.OnStop();
		}
	}
	/// <summary>
	/// Type starts at 1 unless a caller sets it, and every other field keeps its default until
	/// assigned.
	/// </summary>
	class PostBackground
	{
		public PostBackground() { Type = 1; }
		public int Type { get; set; }
		public string Name { get; set; }
		public int ResourceId { get; set; }
		public int MarginLeft { get; set; }
		public int MarginTop { get; set; }
		public int MarginRight { get; set; }
		public int MarginBottom { get; set; }
		public Color TextColor { get; set; }
		public Color BackgroundColor { get; set; }
		/// <summary>
		/// Sums both side margins, so left 10 and right 20 give 30.
		/// </summary>
		public int WidthMargin
		{
			get
			{
				return this.MarginLeft + this.MarginRight;
			}
		}
		public int HeightMargin
		{
			get
			{
				return this.MarginTop + this.MarginBottom;
			}
		}
	}
}
