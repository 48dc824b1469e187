using System;
using GarreDex.Db;
using SQLite;

namespace SeldeMex
{
	/// <summary>
	/// Keeps the linker from stripping the members the database maps.
	/// </summary>
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class PostDownloadQuickDetail : LocalDBEntity
	{
		public String AccessType { get; set; }
		/// <summary>
		/// The column is stored as storageNameSuf, not under the property name.
		/// </summary>
		[Column("storageNameSuf")]
		public String StorageNameSuffix { get; set; }
	}
}
