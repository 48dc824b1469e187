/*
 * Holds a board id, a rate and a retry counter on a LocalDBEntity.
 */
using System;
using SQLite;
using GarreDex.Db;

namespace SeldeMex
{
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class PostRateUpdateQueue : LocalDBEntity 
	{
		public String BoardId { get; set; }

		public int Rate { get; set; }

		public int RetryCount { get; set; }

		/// <summary>
		/// Rate starts at zero, the same as the int default.
		/// </summary>
		public PostRateUpdateQueue ()
		{
			Rate = 0;
		}
	}
}
