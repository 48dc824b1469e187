/*
 * Holds sync settings and progress on a LocalDBEntity: an interval in seconds, the last sync time,
 * a source, two tokens and a sync mark.
 */
using System;
using GarreDex.Db;

namespace SeldeMex
{
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class SyncState : LocalDBEntity
	{

		public int SyncIntervalInSec { get; set; }

		/// <summary>
		/// If this is never set, it stays DateTime.MinValue, which is not a real sync time.
		/// </summary>
		public DateTime LastSyncAt { get; set; }

		public String Source { get; set; }

		public String LastSyncToken { get; set; }

		public Boolean IsMarkedToSync { get; set; }

		public String IndexToken { get; set; }

		public SyncState()
		{
			IsMarkedToSync = false;
		}
			
	}
}
