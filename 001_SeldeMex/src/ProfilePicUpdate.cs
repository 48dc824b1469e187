/*
 * Declares a LocalDBEntity subclass with no members of its own.
 */
using SQLite;
using GarreDex.Db;

namespace SeldeMex
{
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class ProfilePicUpdate : LocalDBEntity 
	{

	}
}
