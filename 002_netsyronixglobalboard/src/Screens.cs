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

	[Activity(Label = "Feedback")]
	public class Feedback : Activity
	{
	}

	[Activity(Label = "Image")]
	public class ImageViewer : Activity
	{
	}

	[Activity(Label = "Add members")]
	public class AddMemebers : Activity
	{
	}

	[Activity(Label = "Verification")]
	public class Verification : Activity
	{
	}

	[Activity(Label = "Register")]
	public class Register : Activity
	{
	}

	[Activity(Label = "Forgot password")]
	public class ForgotPassword : Activity
	{
	}

	[Activity(Label = "Board posts", ParentActivity = typeof(HomeTab))]
	public class BoardPosts : Activity
	{
	}

	[Activity(Label = "Board profile", ParentActivity = typeof(HomeTab))]
	public class BoardProfile : Activity
	{
	}

	public static class AppNotificationService
	{
		public static void Register(Context context)
		{
		}
	}
}
