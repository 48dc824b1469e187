namespace GbObfuscated.IOC
{
	/// <summary>
	/// Hidden-string table indexed by entry number (D0A[n]). The strings themselves are not in this
	/// source, so every entry yields an opaque token made from its number; the same number always
	/// gives the same token.
	/// </summary>
	public class D0B
	{
		public static readonly D0B D0A = new D0B();

		public string this[int entry]
		{
			get { return "d" + entry.ToString("x"); }
		}
	}
}
