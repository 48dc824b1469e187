using System;
using GarreDex.Db;

namespace SeldeMex
{
	/// <summary>
	/// One post of a board, sent or received; State holds a Global.PS* value or, while a file
	/// moves, its percentage.
	/// </summary>
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class Post : LocalDBEntity
	{
		public static class TypeOfPost
		{
			public const int Text = 1;
			public const int Image = 2;
			public const int Audio = 3;
			public const int ShowMoreRow = 4;
		}

		public static class TypeOfState
		{
			/// <summary>
			/// These are aliases of Global's PS values, so a State written under either name
			/// compares equal.
			/// </summary>
			public const int NotAvailable = Global.PSPostReceived;
			public const int UploadingToServer = Global.PSWaiting;
			public const int DownloadingFile = Global.PSInitializing;
			public const int Compressing = Global.PSFinalizing;
			public const int Confirmed = Global.PSSuccess;
			public const int UploadFailed = Global.PSFailed;
		}

		public static class TypeOfDirection
		{
			/// <summary>
			/// These are aliases of Global's PD values.
			/// </summary>
			public const int Receive = Global.PDIncoming;
			public const int Send = Global.PDOutgoing;
		}

		/// <summary>
		/// Ratings run from 1 to 5. BoardPosts lists the server's rate1 to rate5 counts in this
		/// order.
		/// </summary>
		public static class UserRating
		{
			public const int Panic = 1;
			public const int Unhappy = 2;
			public const int Neutral = 3;
			public const int Happy = 4;
			public const int Adore = 5;
		}

		public static class VisibilityType
		{
			public const int BoardOnly = 2;
		}

		public String BoardId { get; set; }
		public int BoardType { get; set; }
		public int Type { get; set; }
		public int Direction { get; set; }
		public String Version { get; set; }
		public DateTime PostedAt { get; set; }
		public DateTime ReceivedAt { get; set; }
		public String PostedBy { get; set; }
		public String PostedByUser { get; set; }
		public String Content { get; set; }
		public String ContentEncoding { get; set; }
		public int State { get; set; }
		public int Visibility { get; set; }
		public String FileSizeText { get; set; }
		public String FileExtension { get; set; }
		public String LocalImageFileName { get; set; }
		public int AudioDurationInMs { get; set; }
		public bool IsRatingEnabled { get; set; }
		public int Rating { get; set; }
		public int RateSubmitCount { get; set; }
		public int RetryCount { get; set; }
		public int LastErrorCode { get; set; }
		public bool IsRead { get; set; }
		public bool IsDeleted { get; set; }
		public String PostKey { get; set; }
		public int StickyStatus { get; set; }

		/// <summary>
		/// Orders the posts of a board by the time they were posted, whatever order they arrive in.
		/// </summary>
		public long SerialNo
		{
			// The value always follows PostedAt in 100 ns ticks, and the setter ignores what it is
			// given. Posts with the same PostedAt tick get the same SerialNo.
			get { return PostedAt.Ticks; }
			set { }
		}
	}
}
