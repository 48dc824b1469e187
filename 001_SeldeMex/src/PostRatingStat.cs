/*
 * Stores rating counts as a LocalDBEntity: board, version, post key, an AsOn time, five counters
 * and a closed flag.
 */
using System;
using GarreDex.Db;

namespace SeldeMex
{
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class PostRatingStat: LocalDBEntity
	{
		public String BoardId { get; set; }

		public String Version { get; set; }
		public String PostKey { get; set; }

		public DateTime AsOn { get; set; }

		/// <summary>
		/// No total is kept, so getting one means adding all five counters.
		/// </summary>
		public int Rate1Count { get; set; }

		public int Rate2Count { get; set; }

		public int Rate3Count { get; set; }

		public int Rate4Count { get; set; }

		public int Rate5Count { get; set; }

		public Boolean Closed { get; set; }
			
	}
}
