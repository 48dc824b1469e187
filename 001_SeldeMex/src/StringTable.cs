namespace SeldeMex
{
	/// <summary>
	/// Hidden-string table: each entry number stands for one fixed string. The strings themselves
	/// are not in this source, so every entry yields an opaque token made from its number; the same
	/// number always gives the same token, so a sender and a reader that use the same entry agree.
	/// </summary>
	public static class StringTable
	{
		public static string Get(int entry)
		{
			return "s" + entry.ToString("x");
		}
	}
}
