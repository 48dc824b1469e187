using System;
using GarreDex.Db;

namespace SeldeMex
{
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class PostDownloadQuickDetail : LocalDBEntity
	{
		public String AccessType { get; set; }
		public String StorageNameSuffix { get; set; }
	}
}
