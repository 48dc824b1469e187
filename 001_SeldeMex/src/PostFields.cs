using System;
using GarreDex.Db;

namespace SeldeMex
{
	/// <summary>
	/// Keeps the linker from stripping the members the database maps.
	/// </summary>
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class PostFields : LocalDBEntity
	{
		public String BoardId { get; set; }
		public String PostKey { get; set; }
		public String FileChecksum { get; set; }
	}
}
