using System;
using System.Security.Cryptography;
using System.Text;

namespace WindowsCE
{
	/// <summary>
	/// Hidden-string table looked up by name. The strings themselves are not in this source, so
	/// each name yields an opaque token made from it; the same name always gives the same token.
	/// </summary>
	public static class NLS
	{
		public static string Get(string key)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
			return "n" + Convert.ToHexString(hash, 0, 4).ToLowerInvariant();
		}
	}
}
