using System;
using GarreDex.Db;

namespace SeldeMex
{
	/// <summary>
	/// Keeps the linker from stripping the members the database maps.
	/// </summary>
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class FollowBoardQueue : LocalDBEntity
	{
		public String DisplayName { get; set; }
		public int RetryCount { get; set; }
	}
}
