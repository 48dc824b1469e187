using Android.App;
using Android.Content;

namespace net.syronix.globalboard
{
	/// <summary>
	/// A logged-in user of this type has not verified the account yet.
	/// </summary>
	public static class UserRole
	{
		public const int Admin = SeldeMex.Global.UTNotVerified;
	}

	// Screens and services that later work fills in; for now each only exists.

	[Activity(Label = "Owner settings")]
	public class OwnerPreferences : Activity
	{
	}

	[Activity(Label = "Confirmation")]
	public class Confirmation : Activity
	{
	}

	[Activity(Label = "Posting right", ParentActivity = typeof(HomeTab))]
	public class PostingRightName : Activity
	{
	}
}
