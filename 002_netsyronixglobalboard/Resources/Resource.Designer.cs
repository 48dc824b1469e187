#pragma warning disable 1591

namespace net.syronix.globalboard
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public class Attribute
		{
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Attribute()
			{
			}
		}

		public class Color
		{
			
			// aapt resource value: 0x7f060001
			public const int gb_blue = 2131099649;
			
			// aapt resource value: 0x7f060000
			public const int gb_lime = 2131099648;
			
			// aapt resource value: 0x7f060003
			public const int gb_magenta = 2131099651;
			
			// aapt resource value: 0x7f060002
			public const int gb_orange = 2131099650;
			
			// aapt resource value: 0x7f060004
			public const int text_color_highlight = 2131099652;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Color()
			{
			}
		}

		public class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int audio_play_blue = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int baseline_file_download_black_18 = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int baseline_file_upload_black_18 = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int bookmark_card_bg = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int dash = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int dash_blue = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int dash_gray = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int DateBg = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int DateBg_Selected = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int example_picture = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int FileBgMessage = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int Folder = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int footer_bar = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int ic_launcher = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int icon = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int image_placeholder_found_in_internet = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int item_removed = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int minidownload = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int my_bookmark_dialog_topshadow = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int neutral = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int other_bookmark_dialog_topshadow = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int panic_blue = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int panic_fun = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int panic_gray = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int pppdf = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int SelectedCellBG = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int smiley_blue_faced = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int smiley_faced = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int smiley_gray_faced = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int tooth_down = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int tooth_down_blue = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int tooth_down_gray = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int tooth_up = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int tooth_up_blue = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int tooth_up_gray = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int warning = 2130837539;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}

		public class Id
		{
			
			// aapt resource value: 0x7f0a0004
			public const int abm_btnAdd = 2131361796;
			
			// aapt resource value: 0x7f0a0003
			public const int abm_btnBack = 2131361795;
			
			// aapt resource value: 0x7f0a0002
			public const int abm_etvEmails = 2131361794;
			
			// aapt resource value: 0x7f0a0005
			public const int addMemberPager = 2131361797;
			
			// aapt resource value: 0x7f0a0052
			public const int adoreImageButton = 2131361874;
			
			// aapt resource value: 0x7f0a0008
			public const int asm_btnAdd = 2131361800;
			
			// aapt resource value: 0x7f0a0006
			public const int asm_etEmail = 2131361798;
			
			// aapt resource value: 0x7f0a0007
			public const int asm_etName = 2131361799;
			
			// aapt resource value: 0x7f0a003f
			public const int audioBgFrameLayout = 2131361855;
			
			// aapt resource value: 0x7f0a0043
			public const int audioLongTextView = 2131361859;
			
			// aapt resource value: 0x7f0a0042
			public const int audioPlayerSeekBar = 2131361858;
			
			// aapt resource value: 0x7f0a0045
			public const int audioProgressBar = 2131361861;
			
			// aapt resource value: 0x7f0a003a
			public const int authorTextView = 2131361850;
			
			// aapt resource value: 0x7f0a0071
			public const int btn_got_it = 2131361905;
			
			// aapt resource value: 0x7f0a0062
			public const int btn_login = 2131361890;
			
			// aapt resource value: 0x7f0a0065
			public const int btn_register = 2131361893;
			
			// aapt resource value: 0x7f0a0060
			public const int btn_send = 2131361888;
			
			// aapt resource value: 0x7f0a0080
			public const int btn_signin_email = 2131361920;
			
			// aapt resource value: 0x7f0a0067
			public const int btn_verify = 2131361895;
			
			// aapt resource value: 0x7f0a000b
			public const int btnAttach = 2131361803;
			
			// aapt resource value: 0x7f0a0095
			public const int btnImageBoard = 2131361941;
			
			// aapt resource value: 0x7f0a008f
			public const int btnLinkMobilell = 2131361935;
			
			// aapt resource value: 0x7f0a008a
			public const int btnMemberDelete = 2131361930;
			
			// aapt resource value: 0x7f0a0038
			public const int btnNotNow = 2131361848;
			
			// aapt resource value: 0x7f0a0037
			public const int btnRateApp = 2131361847;
			
			// aapt resource value: 0x7f0a0093
			public const int btnRecentlyBoard = 2131361939;
			
			// aapt resource value: 0x7f0a000d
			public const int btnSend = 2131361805;
			
			// aapt resource value: 0x7f0a0094
			public const int btnTextBoard = 2131361940;
			
			// aapt resource value: 0x7f0a0092
			public const int btnUnpublishedBoar = 2131361938;
			
			// aapt resource value: 0x7f0a00a7
			public const int bubbleRetryButton = 2131361959;
			
			// aapt resource value: 0x7f0a007d
			public const int cancelbtn = 2131361917;
			
			// aapt resource value: 0x7f0a0046
			public const int cancelImageButton = 2131361862;
			
			// aapt resource value: 0x7f0a0022
			public const int cardInnerLayout = 2131361826;
			
			// aapt resource value: 0x7f0a0029
			public const int cf_btnCancel = 2131361833;
			
			// aapt resource value: 0x7f0a002a
			public const int cf_btnConfirm = 2131361834;
			
			// aapt resource value: 0x7f0a0028
			public const int cf_etOtp = 2131361832;
			
			// aapt resource value: 0x7f0a0027
			public const int cf_tvPrompt = 2131361831;
			
			// aapt resource value: 0x7f0a0090
			public const int changeMob = 2131361936;
			
			// aapt resource value: 0x7f0a003e
			public const int chatWindowLinearLayout = 2131361854;
			
			// aapt resource value: 0x7f0a002c
			public const int create_board_iBid = 2131361836;
			
			// aapt resource value: 0x7f0a002e
			public const int create_board_iBname = 2131361838;
			
			// aapt resource value: 0x7f0a0031
			public const int create_board_iBtype = 2131361841;
			
			// aapt resource value: 0x7f0a0030
			public const int create_board_rbPrivate = 2131361840;
			
			// aapt resource value: 0x7f0a002f
			public const int create_board_rbPublic = 2131361839;
			
			// aapt resource value: 0x7f0a002b
			public const int create_board_tvBoardId = 2131361835;
			
			// aapt resource value: 0x7f0a002d
			public const int create_board_tvDisplayName = 2131361837;
			
			// aapt resource value: 0x7f0a0032
			public const int create_button = 2131361842;
			
			// aapt resource value: 0x7f0a003b
			public const int dateTextView = 2131361851;
			
			// aapt resource value: 0x7f0a0039
			public const int dateTimeBgLinearLayout = 2131361849;
			
			// aapt resource value: 0x7f0a0033
			public const int edit_profile_field_heading = 2131361843;
			
			// aapt resource value: 0x7f0a0034
			public const int edit_profile_field_value = 2131361844;
			
			// aapt resource value: 0x7f0a0074
			public const int editTextMobilenum = 2131361908;
			
			// aapt resource value: 0x7f0a0079
			public const int editTextOtp = 2131361913;
			
			// aapt resource value: 0x7f0a007a
			public const int errtext = 2131361914;
			
			// aapt resource value: 0x7f0a0026
			public const int etNewPassword = 2131361830;
			
			// aapt resource value: 0x7f0a0025
			public const int etOldPassword = 2131361829;
			
			// aapt resource value: 0x7f0a000c
			public const int etPost = 2131361804;
			
			// aapt resource value: 0x7f0a00a5
			public const int etPromptText = 2131361957;
			
			// aapt resource value: 0x7f0a0021
			public const int fbutton = 2131361825;
			
			// aapt resource value: 0x7f0a0048
			public const int fileBarImageView = 2131361864;
			
			// aapt resource value: 0x7f0a0053
			public const int fileBgFrameLayout = 2131361875;
			
			// aapt resource value: 0x7f0a0054
			public const int fileBgImageView = 2131361876;
			
			// aapt resource value: 0x7f0a005c
			public const int fileExtensionTV = 2131361884;
			
			// aapt resource value: 0x7f0a005d
			public const int fileName = 2131361885;
			
			// aapt resource value: 0x7f0a0055
			public const int filenameShortTextView = 2131361877;
			
			// aapt resource value: 0x7f0a0056
			public const int filenameTextView = 2131361878;
			
			// aapt resource value: 0x7f0a0044
			public const int fileShortSizeTextView = 2131361860;
			
			// aapt resource value: 0x7f0a005e
			public const int fileSize = 2131361886;
			
			// aapt resource value: 0x7f0a0049
			public const int fileSizeTextView = 2131361865;
			
			// aapt resource value: 0x7f0a0010
			public const int fragProfileBoard = 2131361808;
			
			// aapt resource value: 0x7f0a0012
			public const int fragProfileContact = 2131361810;
			
			// aapt resource value: 0x7f0a0011
			public const int fragProfileOrganizer = 2131361809;
			
			// aapt resource value: 0x7f0a009d
			public const int g_photo_view = 2131361949;
			
			// aapt resource value: 0x7f0a0069
			public const int galleryPager = 2131361897;
			
			// aapt resource value: 0x7f0a0051
			public const int happyImageButton = 2131361873;
			
			// aapt resource value: 0x7f0a006a
			public const int homePager = 2131361898;
			
			// aapt resource value: 0x7f0a0083
			public const int iInfo = 2131361923;
			
			// aapt resource value: 0x7f0a005a
			public const int imageCancelImageButton = 2131361882;
			
			// aapt resource value: 0x7f0a0058
			public const int imageFrameLayout = 2131361880;
			
			// aapt resource value: 0x7f0a0023
			public const int imgBoard = 2131361827;
			
			// aapt resource value: 0x7f0a005b
			public const int imgDirIcon = 2131361883;
			
			// aapt resource value: 0x7f0a0017
			public const int imgEdit = 2131361815;
			
			// aapt resource value: 0x7f0a0089
			public const int imgFollow = 2131361929;
			
			// aapt resource value: 0x7f0a000e
			public const int imgProfile = 2131361806;
			
			// aapt resource value: 0x7f0a001d
			public const int infoscroll = 2131361821;
			
			// aapt resource value: 0x7f0a001e
			public const int ivBoardIcon = 2131361822;
			
			// aapt resource value: 0x7f0a0070
			public const int ivImage = 2131361904;
			
			// aapt resource value: 0x7f0a008e
			public const int linkedMob = 2131361934;
			
			// aapt resource value: 0x7f0a008c
			public const int linkMobBtn = 2131361932;
			
			// aapt resource value: 0x7f0a0086
			public const int listCellLayout = 2131361926;
			
			// aapt resource value: 0x7f0a000a
			public const int llComposer = 2131361802;
			
			// aapt resource value: 0x7f0a0014
			public const int llDetail1 = 2131361812;
			
			// aapt resource value: 0x7f0a0018
			public const int llDetail2 = 2131361816;
			
			// aapt resource value: 0x7f0a0019
			public const int llDetail3 = 2131361817;
			
			// aapt resource value: 0x7f0a0073
			public const int llMobile = 2131361907;
			
			// aapt resource value: 0x7f0a0075
			public const int llMobNo = 2131361909;
			
			// aapt resource value: 0x7f0a0077
			public const int llOtp = 2131361911;
			
			// aapt resource value: 0x7f0a006d
			public const int lookup1 = 2131361901;
			
			// aapt resource value: 0x7f0a0085
			public const int lstView = 2131361925;
			
			// aapt resource value: 0x7f0a0020
			public const int lvBoards = 2131361824;
			
			// aapt resource value: 0x7f0a001a
			public const int lvBoardSelector = 2131361818;
			
			// aapt resource value: 0x7f0a0009
			public const int lvPosts = 2131361801;
			
			// aapt resource value: 0x7f0a003d
			public const int messageStatusImageView = 2131361853;
			
			// aapt resource value: 0x7f0a00af
			public const int mnuAddMembers = 2131361967;
			
			// aapt resource value: 0x7f0a00b9
			public const int mnuChangePassword = 2131361977;
			
			// aapt resource value: 0x7f0a00b2
			public const int mnuDeleteBoard = 2131361970;
			
			// aapt resource value: 0x7f0a00b4
			public const int mnuDeleteCache = 2131361972;
			
			// aapt resource value: 0x7f0a00b5
			public const int mnuDeleteFollowing = 2131361973;
			
			// aapt resource value: 0x7f0a00bc
			public const int mnuDeleteMembers = 2131361980;
			
			// aapt resource value: 0x7f0a00b1
			public const int mnuEditBoard = 2131361969;
			
			// aapt resource value: 0x7f0a00b8
			public const int mnuFollowBoard = 2131361976;
			
			// aapt resource value: 0x7f0a00a8
			public const int mnuForward = 2131361960;
			
			// aapt resource value: 0x7f0a00bb
			public const int mnuLogout = 2131361979;
			
			// aapt resource value: 0x7f0a00aa
			public const int mnuManageMembers = 2131361962;
			
			// aapt resource value: 0x7f0a00ba
			public const int mnuMobileLinking = 2131361978;
			
			// aapt resource value: 0x7f0a00b7
			public const int mnuNewBoard = 2131361975;
			
			// aapt resource value: 0x7f0a00a9
			public const int mnuRatings = 2131361961;
			
			// aapt resource value: 0x7f0a00ac
			public const int mnuRemovePicture = 2131361964;
			
			// aapt resource value: 0x7f0a00ad
			public const int mnuSaveImage = 2131361965;
			
			// aapt resource value: 0x7f0a00b6
			public const int mnuSearch = 2131361974;
			
			// aapt resource value: 0x7f0a00ab
			public const int mnuSetPicture = 2131361963;
			
			// aapt resource value: 0x7f0a00b0
			public const int mnuShowQRCode = 2131361968;
			
			// aapt resource value: 0x7f0a00b3
			public const int mnuUnfollow = 2131361971;
			
			// aapt resource value: 0x7f0a00ae
			public const int mnuViewMembers = 2131361966;
			
			// aapt resource value: 0x7f0a008d
			public const int mobNoView = 2131361933;
			
			// aapt resource value: 0x7f0a0059
			public const int msgImageView = 2131361881;
			
			// aapt resource value: 0x7f0a001f
			public const int myswiperefreshlayout = 2131361823;
			
			// aapt resource value: 0x7f0a0050
			public const int neutralImageButton = 2131361872;
			
			// aapt resource value: 0x7f0a007e
			public const int nextbtn = 2131361918;
			
			// aapt resource value: 0x7f0a008b
			public const int noMobView = 2131361931;
			
			// aapt resource value: 0x7f0a0035
			public const int notag_button = 2131361845;
			
			// aapt resource value: 0x7f0a009a
			public const int op_btnOwnershipOtp = 2131361946;
			
			// aapt resource value: 0x7f0a009b
			public const int op_btnPostingRight = 2131361947;
			
			// aapt resource value: 0x7f0a0097
			public const int op_btnPostRightOtp = 2131361943;
			
			// aapt resource value: 0x7f0a009c
			public const int op_btnTakeOwnership = 2131361948;
			
			// aapt resource value: 0x7f0a0099
			public const int op_lvUsers = 2131361945;
			
			// aapt resource value: 0x7f0a0096
			public const int op_tvBoardName = 2131361942;
			
			// aapt resource value: 0x7f0a0098
			public const int op_tvNoUsers = 2131361944;
			
			// aapt resource value: 0x7f0a004e
			public const int panicImageButton = 2131361870;
			
			// aapt resource value: 0x7f0a0000
			public const int path = 2131361792;
			
			// aapt resource value: 0x7f0a009e
			public const int pb_photo_view = 2131361950;
			
			// aapt resource value: 0x7f0a007c
			public const int pbGenOtp = 2131361916;
			
			// aapt resource value: 0x7f0a0001
			public const int picker_fragment = 2131361793;
			
			// aapt resource value: 0x7f0a0041
			public const int playerLinearLayout = 2131361857;
			
			// aapt resource value: 0x7f0a0040
			public const int playImageButton = 2131361856;
			
			// aapt resource value: 0x7f0a003c
			public const int privateTextView = 2131361852;
			
			// aapt resource value: 0x7f0a00a3
			public const int prn_btnAcquire = 2131361955;
			
			// aapt resource value: 0x7f0a00a4
			public const int prn_btnGiveUp = 2131361956;
			
			// aapt resource value: 0x7f0a00a2
			public const int prn_etName = 2131361954;
			
			// aapt resource value: 0x7f0a00a1
			public const int prn_etOtp = 2131361953;
			
			// aapt resource value: 0x7f0a00a0
			public const int prn_tvBoardName = 2131361952;
			
			// aapt resource value: 0x7f0a0057
			public const int progressBar = 2131361879;
			
			// aapt resource value: 0x7f0a009f
			public const int pvf_txtDetails = 2131361951;
			
			// aapt resource value: 0x7f0a004d
			public const int rateingLinearLayout = 2131361869;
			
			// aapt resource value: 0x7f0a004b
			public const int ratingButtonRow = 2131361867;
			
			// aapt resource value: 0x7f0a007b
			public const int resendtext = 2131361915;
			
			// aapt resource value: 0x7f0a0081
			public const int rlInfo = 2131361921;
			
			// aapt resource value: 0x7f0a004c
			public const int showRatingImageButton = 2131361868;
			
			// aapt resource value: 0x7f0a0047
			public const int statusBarLinearLayout = 2131361863;
			
			// aapt resource value: 0x7f0a004a
			public const int statusProgressBar = 2131361866;
			
			// aapt resource value: 0x7f0a0036
			public const int submit_button = 2131361846;
			
			// aapt resource value: 0x7f0a007f
			public const int submitbtn = 2131361919;
			
			// aapt resource value: 0x7f0a006f
			public const int textBoardRole = 2131361903;
			
			// aapt resource value: 0x7f0a00a6
			public const int textBodyTextView = 2131361958;
			
			// aapt resource value: 0x7f0a0066
			public const int tv_code = 2131361894;
			
			// aapt resource value: 0x7f0a005f
			public const int tv_email = 2131361887;
			
			// aapt resource value: 0x7f0a0063
			public const int tv_forgot = 2131361891;
			
			// aapt resource value: 0x7f0a0072
			public const int tv_legal_info = 2131361906;
			
			// aapt resource value: 0x7f0a0061
			public const int tv_password = 2131361889;
			
			// aapt resource value: 0x7f0a0064
			public const int tv_register = 2131361892;
			
			// aapt resource value: 0x7f0a0068
			public const int tv_resend = 2131361896;
			
			// aapt resource value: 0x7f0a0024
			public const int tvBoardName = 2131361828;
			
			// aapt resource value: 0x7f0a0082
			public const int tvCount = 2131361922;
			
			// aapt resource value: 0x7f0a0016
			public const int tvDetail = 2131361814;
			
			// aapt resource value: 0x7f0a0088
			public const int tvEmail = 2131361928;
			
			// aapt resource value: 0x7f0a001b
			public const int tvEmptyBoards = 2131361819;
			
			// aapt resource value: 0x7f0a001c
			public const int tvEmptyMessage = 2131361820;
			
			// aapt resource value: 0x7f0a000f
			public const int tvFollowCount = 2131361807;
			
			// aapt resource value: 0x7f0a006b
			public const int tvLatestPostLine = 2131361899;
			
			// aapt resource value: 0x7f0a0076
			public const int tvMobileNo = 2131361910;
			
			// aapt resource value: 0x7f0a0087
			public const int tvName = 2131361927;
			
			// aapt resource value: 0x7f0a0084
			public const int tvNoMember = 2131361924;
			
			// aapt resource value: 0x7f0a006c
			public const int tvNotificationState = 2131361900;
			
			// aapt resource value: 0x7f0a0013
			public const int tvSectionTitle = 2131361811;
			
			// aapt resource value: 0x7f0a0015
			public const int tvTitle = 2131361813;
			
			// aapt resource value: 0x7f0a006e
			public const int tvUnreadCount = 2131361902;
			
			// aapt resource value: 0x7f0a0078
			public const int txtWarning = 2131361912;
			
			// aapt resource value: 0x7f0a004f
			public const int unhappyImageButton = 2131361871;
			
			// aapt resource value: 0x7f0a0091
			public const int unlinkMob = 2131361937;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}

		public class Layout
		{
			
			// aapt resource value: 0x7f040000
			public const int activity_file_selector = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int add_bulk_members = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int add_members = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int add_single_member = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int board_posts = 2130968580;
			
			// aapt resource value: 0x7f040005
			public const int board_profile = 2130968581;
			
			// aapt resource value: 0x7f040006
			public const int board_profile_detail_fragment = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int board_selector = 2130968583;
			
			// aapt resource value: 0x7f040008
			public const int boards_view_with_swiperefresh = 2130968584;
			
			// aapt resource value: 0x7f040009
			public const int BoardSelectorListCell = 2130968585;
			
			// aapt resource value: 0x7f04000a
			public const int change_password = 2130968586;
			
			// aapt resource value: 0x7f04000b
			public const int confirmation = 2130968587;
			
			// aapt resource value: 0x7f04000c
			public const int create_board = 2130968588;
			
			// aapt resource value: 0x7f04000d
			public const int edit_profile_field = 2130968589;
			
			// aapt resource value: 0x7f04000e
			public const int feedback = 2130968590;
			
			// aapt resource value: 0x7f04000f
			public const int FileAudioMesageRow = 2130968591;
			
			// aapt resource value: 0x7f040010
			public const int FileGeneralMesageRow = 2130968592;
			
			// aapt resource value: 0x7f040011
			public const int FileImageMesageRow = 2130968593;
			
			// aapt resource value: 0x7f040012
			public const int FileListCell = 2130968594;
			
			// aapt resource value: 0x7f040013
			public const int form_forgot_password = 2130968595;
			
			// aapt resource value: 0x7f040014
			public const int form_login = 2130968596;
			
			// aapt resource value: 0x7f040015
			public const int form_register = 2130968597;
			
			// aapt resource value: 0x7f040016
			public const int form_verification = 2130968598;
			
			// aapt resource value: 0x7f040017
			public const int gallery_viewer = 2130968599;
			
			// aapt resource value: 0x7f040018
			public const int home_tab = 2130968600;
			
			// aapt resource value: 0x7f040019
			public const int HomeListCell = 2130968601;
			
			// aapt resource value: 0x7f04001a
			public const int image_viewer = 2130968602;
			
			// aapt resource value: 0x7f04001b
			public const int introduction = 2130968603;
			
			// aapt resource value: 0x7f04001c
			public const int LinkUnlinkMobile = 2130968604;
			
			// aapt resource value: 0x7f04001d
			public const int login_options = 2130968605;
			
			// aapt resource value: 0x7f04001e
			public const int manage_members = 2130968606;
			
			// aapt resource value: 0x7f04001f
			public const int MemberListCell = 2130968607;
			
			// aapt resource value: 0x7f040020
			public const int MobileLink = 2130968608;
			
			// aapt resource value: 0x7f040021
			public const int NewBoard = 2130968609;
			
			// aapt resource value: 0x7f040022
			public const int owner_preferences = 2130968610;
			
			// aapt resource value: 0x7f040023
			public const int ph_gallery_pg_content_item = 2130968611;
			
			// aapt resource value: 0x7f040024
			public const int posting_right_name = 2130968612;
			
			// aapt resource value: 0x7f040025
			public const int ShowMoreRow = 2130968613;
			
			// aapt resource value: 0x7f040026
			public const int text_prompt = 2130968614;
			
			// aapt resource value: 0x7f040027
			public const int TextMessageRow = 2130968615;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout()
			{
			}
		}

		public class Menu
		{
			
			// aapt resource value: 0x7f090000
			public const int board_posts_menu = 2131296256;
			
			// aapt resource value: 0x7f090001
			public const int board_profile_menu = 2131296257;
			
			// aapt resource value: 0x7f090002
			public const int gallery_menu = 2131296258;
			
			// aapt resource value: 0x7f090003
			public const int home_ctxmenu = 2131296259;
			
			// aapt resource value: 0x7f090004
			public const int home_menu = 2131296260;
			
			// aapt resource value: 0x7f090005
			public const int manage_members_menu = 2131296261;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Menu()
			{
			}
		}

		public class Mipmap
		{
			
			// aapt resource value: 0x7f030000
			public const int board__btn_logo = 2130903040;
			
			static Mipmap()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Mipmap()
			{
			}
		}

		public class String
		{
			
			// aapt resource value: 0x7f070000
			public const int app_name = 2131165184;
			
			// aapt resource value: 0x7f070001
			public const int board_id_hint = 2131165185;
			
			// aapt resource value: 0x7f070002
			public const int board_name_hint = 2131165186;
			
			// aapt resource value: 0x7f070003
			public const int board_permission_hint = 2131165187;
			
			// aapt resource value: 0x7f07000e
			public const int deleteFollowingWarningDetail = 2131165198;
			
			// aapt resource value: 0x7f07000c
			public const int emptyFollowingBoardList = 2131165196;
			
			// aapt resource value: 0x7f07000a
			public const int emptyOwningBoardList = 2131165194;
			
			// aapt resource value: 0x7f07000b
			public const int emptyPostingBoardList = 2131165195;
			
			// aapt resource value: 0x7f070004
			public const int err_invalid_board_id = 2131165188;
			
			// aapt resource value: 0x7f070005
			public const int err_invalid_dn = 2131165189;
			
			// aapt resource value: 0x7f070006
			public const int first_post_content = 2131165190;
			
			// aapt resource value: 0x7f070009
			public const int invalid_user_name = 2131165193;
			
			// aapt resource value: 0x7f070007
			public const int msg_created_private_Board = 2131165191;
			
			// aapt resource value: 0x7f070008
			public const int msg_created_public_Board = 2131165192;
			
			// aapt resource value: 0x7f07000d
			public const int noUnfollowingContributors = 2131165197;
			
			// aapt resource value: 0x7f070010
			public const int old_app_version_message = 2131165200;
			
			// aapt resource value: 0x7f07000f
			public const int old_app_version_title = 2131165199;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String()
			{
			}
		}

		public class Style
		{
			
			// aapt resource value: 0x7f080003
			public const int MyCustomAlertDialogStyle = 2131230723;
			
			// aapt resource value: 0x7f080004
			public const int MyTheme_Dialog = 2131230724;
			
			// aapt resource value: 0x7f080000
			public const int Theme_AppTheme = 2131230720;
			
			// aapt resource value: 0x7f080002
			public const int Theme_CustomDialog = 2131230722;
			
			// aapt resource value: 0x7f080001
			public const int Theme_NoActionBar = 2131230721;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}

		public class Xml
		{
			
			// aapt resource value: 0x7f050000
			public const int file_paths = 2131034112;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
