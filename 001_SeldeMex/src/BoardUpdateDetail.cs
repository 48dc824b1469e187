using System;
using GarreDex.Db;

namespace SeldeMex
{
	/// <summary>
	/// Keeps the linker from stripping the members the database maps.
	/// </summary>
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class BoardUpdateDetail : LocalDBEntity
	{
		public String v { get; set; }
		public DateTime CreatedAt { get; set; }
	}
}
