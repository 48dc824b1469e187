/*
 * Holds a retry counter on a LocalDBEntity, and the constructor starts it at zero.
 */
using GarreDex.Db;

namespace SeldeMex
{
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
    public class SyncUpdate : LocalDBEntity 
	{

		public int RetryCount { get; set; }

		public SyncUpdate()
		{
			RetryCount = 0;
		}

	}
}
