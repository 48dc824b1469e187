namespace net.syronix.globalboard
{
	/// <summary>
	/// A logged-in user of this type has not verified the account yet.
	/// </summary>
	public static class UserRole
	{
		public const int Admin = SeldeMex.Global.UTNotVerified;
	}
}
