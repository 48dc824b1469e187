/*
 * Stores a gallery post's local image file name, posting time and two separate poster strings as a
 * LocalDBEntity.
 */
using System;
using GarreDex.Db;

namespace SeldeMex
{
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class PostGalleryDetail : LocalDBEntity 
	{
		public String LocalImageFileName { set; get; }	

		public DateTime PostedAt { set; get; }

		public String PostedBy { set; get; }

		public String PostedByUser { set; get; }
	}
}
