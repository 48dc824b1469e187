using GarreDex.Db;

namespace SeldeMex
{
	/// <summary>
	/// Keeps the linker from removing this type that has no members of its own.
	/// </summary>
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class PostFileDownload : LocalDBEntity
	{
	}
}
