using SQLite;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Media;

namespace SeldeMex
{
	/// <summary>
	/// Stores DateTime values as ticks. DAL's connections pass false, so a file written through one
	/// is not read back the same way through the other.
	/// </summary>
	public class Database : SQLiteConnection
	{
		public Database (string path) : base (path, storeDateTimeAsTicks: true)
		{
		}
	}
}
