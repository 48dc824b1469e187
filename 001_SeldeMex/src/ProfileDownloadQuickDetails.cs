/*
 * Stores an access type and a picture name suffix.
 */
using System;
using GarreDex.Db;

namespace SeldeMex
{
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class ProfileDownloadQuickDetails : LocalDBEntity
	{
		public String AccessType { get; set; }

		/// <summary>
		/// sqlite-net maps this property to the column picNameSuf instead of the property name.
		/// </summary>
		[SQLite.Column("picNameSuf")]
		public String PictureNameSuffix { get; set; }
	}
}
