using System;
using GarreDex.Db;

namespace SeldeMex
{
	/// <summary>
	/// Keeps the linker from stripping the members the database maps.
	/// </summary>
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class CriticalOp : LocalDBEntity
	{
		public int Type { get; set; }
		public String BoardId { get; set; }
	}
}
