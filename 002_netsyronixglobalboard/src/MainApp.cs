using System;
using Android.App;
using Android.Runtime;
using SeldeMex;

namespace net.syronix.globalboard
{
	/// <summary>
	/// The app's Application: creates the one Instance every screen and service shares, and tells
	/// it which service classes to start.
	/// </summary>
	[Application]
	public class MainApp : MainApplication
	{
		public static Instance INST;

		/// <summary>
		/// The introduction and login screens left in the back stack, so a later screen can close
		/// them.
		/// </summary>
		public Activity ActivityIntroduction { get; set; }
		public Activity ActivityLogin { get; set; }

		/// <summary>
		/// The posts screen while it is in front; the services' progress on posts reaches it.
		/// </summary>
		public BoardPosts ActivityBoardPosts { get; set; }

		public MainApp(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();

			INST = new Instance(this);
			INST.TypeAppService = typeof(AppService);
			INST.TypeSyncService = typeof(SyncService);
			INST.TypeFileSyncService = typeof(FileSyncService);
			CoreINST = INST;
		}

		public override void UpdatePostProgress(string postId, string boardId, int percentageCompleted)
		{
			BoardPosts screen = ActivityBoardPosts;
			if (screen != null)
				screen.RunOnUiThread(() => screen.OnPostProgress(postId, boardId, percentageCompleted));
		}
	}
}
