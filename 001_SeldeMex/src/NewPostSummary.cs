using GarreDex.Db;

namespace SeldeMex
{
	/// <summary>
	/// Keeps the linker from stripping the members the database maps.
	/// </summary>
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class NewPostSummary : LocalDBEntity
	{
		public int TotalUnread { get; set; }
	}
}
