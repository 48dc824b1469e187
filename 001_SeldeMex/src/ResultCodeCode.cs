namespace SeldeMex
{
	/// <summary>
	/// Server reply codes that screens compare an API call's ResultCode with.
	/// </summary>
	public static class ResultCodeCode
	{
		public const int OK = 200;
		/// <summary>
		/// The one-time code is wrong or has expired (the server's not-found code).
		/// </summary>
		public const int INVALID_OTP = 273;
	}
}
