/*
 * Stores a post's integer type, posting time, poster, content, content encoding and audio length
 * as a LocalDBEntity.
 */
using System;
using GarreDex.Db;

namespace SeldeMex
{
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class PostQuickDetail : LocalDBEntity 
	{
		public int Type { set; get; }

		public DateTime PostedAt { set; get; }

		public String PostedByUser { set; get; }

		public String Content { set; get; }

		public String ContentEncoding { set; get; }

		/// <summary>
		/// Being an int, this tops out at 2,147,483,647 ms, about 24.8 days.
		/// </summary>
		public int AudioDurationInMs { set; get; }
			
	}
}
