/*
 * Holds a board access type and a retry counter on a LocalDBEntity.
 */
using System;
using SQLite;
using GarreDex.Db;

namespace SeldeMex
{
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class SyncLatestPosts : LocalDBEntity
	{
		public String BoardAccessType { get; set; }

		public int RetryCount { get; set; }
	}
}
