using SQLite;

namespace SeldeMex
{
	/// <summary>
	/// Base of every local table row: an auto-numbered ID (0 until inserted) and the row's key.
	/// </summary>
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class LocalDBEntity
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		public string Key { get; set; }
	}

	/// <summary>
	/// IDs of tables that keep a single row.
	/// </summary>
	public enum LocalDBEntityId
	{
		MasterBoardMembersTable = 1
	}
}

namespace GarreDex.Db
{
}

namespace QuasaTo.LocalDb
{
}
