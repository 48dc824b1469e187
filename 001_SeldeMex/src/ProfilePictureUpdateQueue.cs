/*
 * Holds a retry counter on a LocalDBEntity, and the constructor starts it at zero.
 */
using SQLite;
using GarreDex.Db;

namespace SeldeMex
{
	[Android.Runtime.PreserveAttribute (AllMembers = true)]
	public class ProfilePictureUpdateQueue : LocalDBEntity 
	{
		public int RetryCount { get; set; }

		public ProfilePictureUpdateQueue()
		{
			RetryCount = 0;
		}
	}
}
