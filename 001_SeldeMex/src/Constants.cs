namespace SeldeMex
{
	/// <summary>
	/// Preference file and key names of the device-wide technical values kept by Instance.
	/// </summary>
	public static class Constants
	{
		public const string TechData = "TechData";
		public const string AppRateInitiated = Global.PKIsAppRateInitiatedOnThisDevice;
		public const string FeedbackIDs = Global.PKFeedbackIDs;
		public const string ExcludedGroupIDs = Global.PKServiceIDs;
		public const string UpdateRequiredMessage = Global.PKUpdateRequiredMessage;
		public const string AppServiceRootUrl = Global.PKAppServiceRootUrl;
		public const string Feedback3rdBtn = Global.PKFeedback3rdBtn;
		public const string DatabaseName = "DatabaseName";
		public const string Userkey = "/2ô";
		public const string True = "true";
	}

	/// <summary>
	/// SQL used by the post and file services to take a finished item off their queue.
	/// </summary>
	public static class Constant
	{
		public const string DELQUEUEDPOST_BYID = "DELETE FROM PostQueue WHERE Key = ?";
		public const string DELQUEUEDFILE_BYID = "DELETE FROM DownloadQueue WHERE Key = ?";
		public const string GETMAXDOCIDACTIVETODO_BYBOARDID = "SELECT Dn FROM Board WHERE Key = ?";
	}

	/// <summary>
	/// Keys of the board profile document, one per BoardProfileDoc field.
	/// </summary>
	public static class SSK2Def
	{
		public const string KEY_PROFILE_VERSION = "v";
		public const string KEY_BOARD_NAME = "dn";
		public const string KEY_DESCRIPTION = "d";
		public const string KEY_BOARD_MARKET_BUDGET = "mb";
		public const string KEY_BOARD_ORGANIZER_NAME = "on";
		public const string KEY_BOARD_CONNECT_URL = "cns";
		public const string KEY_BOARD_ORGANIZER_ADDRESS = "adr";
		public const string KEY_BOARD_ORGANIZER_WEBSITE = "w";
		public const string KEY_BOARD_ORGANIZER_EMAIL = "e";
		public const string KEY_BOARD_ORGANIZER_PHONE = "t";
		public const string BOARD_SUBSCRIPTION_NOT_SUB = "n";
	}

	/// <summary>
	/// A board id read from a link is shown as a name with its dashes turned into spaces.
	/// </summary>
	public static class GBoardPath
	{
		public const string S_BOARDLINK_PREFIX = "-";
		public const string S_BOARDLINK_DIR = " ";
	}

	public static class Config
	{
		public const string PACKAGENAME = "net.syronix.globalboard";
	}

	public static class StarterService
	{
		public const string ServiceCmdKey = "serviceCommand";
	}

	public static class Wifi
	{
		public const string ExtraMessage = "postId";
	}

	public enum eBoardRole
	{
		SystemOwner = 1,
		Writer = 2
	}

	public enum eBoardType
	{
		Post = 1
	}

	/// <summary>
	/// The API result codes the member screens tell apart.
	/// </summary>
	public enum GbResultCode
	{
		Ok = Global.ARCOk,
		UserNotAuthor = Global.ARCForbidden,
		BoardDoesNotExist = Global.ARCNoContent,
		UserAlreadyRegistered = Global.ARCConflict
	}

	public static class eInternetConnectionType
	{
		public const int None = Global.CTNone;
	}

	public static class PostType
	{
		public const int Text = Post.TypeOfPost.Text;
		public const int Image = Post.TypeOfPost.Image;
		public const int Audio = Post.TypeOfPost.Audio;
	}

	public enum BoardTypes
	{
		NotFound = 0
	}

	public enum NotifyTypeValues
	{
		BoardDeleted = 1
	}

	public enum AcccessRightType
	{
		AuthorizedUser = 2
	}
}

namespace SeldeMex.ip
{
	public static class DB
	{
		public const string QR_CODE_IMAGE_EXT = "-qrc" + SeldeMex.Global.IEQRCode;
	}
}
