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
			
			// aapt resource value: 0x7f070008
			public const int abm_btnAdd = 2131165192;
			
			// aapt resource value: 0x7f070007
			public const int abm_btnBack = 2131165191;
			
			// aapt resource value: 0x7f070006
			public const int abm_etvEmails = 2131165190;
			
			// aapt resource value: 0x7f070042
			public const int adoreImageButton = 2131165250;
			
			// aapt resource value: 0x7f07000b
			public const int asm_btnAdd = 2131165195;
			
			// aapt resource value: 0x7f070009
			public const int asm_etEmail = 2131165193;
			
			// aapt resource value: 0x7f07000a
			public const int asm_etName = 2131165194;
			
			// aapt resource value: 0x7f07002f
			public const int audioBgFrameLayout = 2131165231;
			
			// aapt resource value: 0x7f070033
			public const int audioLongTextView = 2131165235;
			
			// aapt resource value: 0x7f070032
			public const int audioPlayerSeekBar = 2131165234;
			
			// aapt resource value: 0x7f070035
			public const int audioProgressBar = 2131165237;
			
			// aapt resource value: 0x7f07002a
			public const int authorTextView = 2131165226;
			
			// aapt resource value: 0x7f070059
			public const int btn_got_it = 2131165273;
			
			// aapt resource value: 0x7f070052
			public const int btn_login = 2131165266;
			
			// aapt resource value: 0x7f070055
			public const int btn_register = 2131165269;
			
			// aapt resource value: 0x7f070050
			public const int btn_send = 2131165264;
			
			// aapt resource value: 0x7f070068
			public const int btn_signin_email = 2131165288;
			
			// aapt resource value: 0x7f070057
			public const int btn_verify = 2131165271;
			
			// aapt resource value: 0x7f070078
			public const int btnImageBoard = 2131165304;
			
			// aapt resource value: 0x7f070072
			public const int btnLinkMobilell = 2131165298;
			
			// aapt resource value: 0x7f07006d
			public const int btnMemberDelete = 2131165293;
			
			// aapt resource value: 0x7f070076
			public const int btnRecentlyBoard = 2131165302;
			
			// aapt resource value: 0x7f070077
			public const int btnTextBoard = 2131165303;
			
			// aapt resource value: 0x7f070075
			public const int btnUnpublishedBoar = 2131165301;
			
			// aapt resource value: 0x7f07007d
			public const int bubbleRetryButton = 2131165309;
			
			// aapt resource value: 0x7f070065
			public const int cancelbtn = 2131165285;
			
			// aapt resource value: 0x7f070036
			public const int cancelImageButton = 2131165238;
			
			// aapt resource value: 0x7f07001a
			public const int cardInnerLayout = 2131165210;
			
			// aapt resource value: 0x7f070073
			public const int changeMob = 2131165299;
			
			// aapt resource value: 0x7f07002e
			public const int chatWindowLinearLayout = 2131165230;
			
			// aapt resource value: 0x7f07001e
			public const int create_board_iBid = 2131165214;
			
			// aapt resource value: 0x7f070020
			public const int create_board_iBname = 2131165216;
			
			// aapt resource value: 0x7f070023
			public const int create_board_iBtype = 2131165219;
			
			// aapt resource value: 0x7f070022
			public const int create_board_rbPrivate = 2131165218;
			
			// aapt resource value: 0x7f070021
			public const int create_board_rbPublic = 2131165217;
			
			// aapt resource value: 0x7f07001d
			public const int create_board_tvBoardId = 2131165213;
			
			// aapt resource value: 0x7f07001f
			public const int create_board_tvDisplayName = 2131165215;
			
			// aapt resource value: 0x7f070024
			public const int create_button = 2131165220;
			
			// aapt resource value: 0x7f07002b
			public const int dateTextView = 2131165227;
			
			// aapt resource value: 0x7f070029
			public const int dateTimeBgLinearLayout = 2131165225;
			
			// aapt resource value: 0x7f070025
			public const int edit_profile_field_heading = 2131165221;
			
			// aapt resource value: 0x7f070026
			public const int edit_profile_field_value = 2131165222;
			
			// aapt resource value: 0x7f07005c
			public const int editTextMobilenum = 2131165276;
			
			// aapt resource value: 0x7f070061
			public const int editTextOtp = 2131165281;
			
			// aapt resource value: 0x7f070062
			public const int errtext = 2131165282;
			
			// aapt resource value: 0x7f070019
			public const int fbutton = 2131165209;
			
			// aapt resource value: 0x7f070038
			public const int fileBarImageView = 2131165240;
			
			// aapt resource value: 0x7f070043
			public const int fileBgFrameLayout = 2131165251;
			
			// aapt resource value: 0x7f070044
			public const int fileBgImageView = 2131165252;
			
			// aapt resource value: 0x7f07004c
			public const int fileExtensionTV = 2131165260;
			
			// aapt resource value: 0x7f07004d
			public const int fileName = 2131165261;
			
			// aapt resource value: 0x7f070045
			public const int filenameShortTextView = 2131165253;
			
			// aapt resource value: 0x7f070046
			public const int filenameTextView = 2131165254;
			
			// aapt resource value: 0x7f070034
			public const int fileShortSizeTextView = 2131165236;
			
			// aapt resource value: 0x7f07004e
			public const int fileSize = 2131165262;
			
			// aapt resource value: 0x7f070039
			public const int fileSizeTextView = 2131165241;
			
			// aapt resource value: 0x7f070079
			public const int g_photo_view = 2131165305;
			
			// aapt resource value: 0x7f070041
			public const int happyImageButton = 2131165249;
			
			// aapt resource value: 0x7f07004a
			public const int imageCancelImageButton = 2131165258;
			
			// aapt resource value: 0x7f070048
			public const int imageFrameLayout = 2131165256;
			
			// aapt resource value: 0x7f07001b
			public const int imgBoard = 2131165211;
			
			// aapt resource value: 0x7f07004b
			public const int imgDirIcon = 2131165259;
			
			// aapt resource value: 0x7f070010
			public const int imgEdit = 2131165200;
			
			// aapt resource value: 0x7f07006c
			public const int imgFollow = 2131165292;
			
			// aapt resource value: 0x7f070015
			public const int infoscroll = 2131165205;
			
			// aapt resource value: 0x7f070016
			public const int ivBoardIcon = 2131165206;
			
			// aapt resource value: 0x7f070071
			public const int linkedMob = 2131165297;
			
			// aapt resource value: 0x7f07006f
			public const int linkMobBtn = 2131165295;
			
			// aapt resource value: 0x7f070069
			public const int listCellLayout = 2131165289;
			
			// aapt resource value: 0x7f07000d
			public const int llDetail1 = 2131165197;
			
			// aapt resource value: 0x7f070011
			public const int llDetail2 = 2131165201;
			
			// aapt resource value: 0x7f070012
			public const int llDetail3 = 2131165202;
			
			// aapt resource value: 0x7f07005b
			public const int llMobile = 2131165275;
			
			// aapt resource value: 0x7f07005d
			public const int llMobNo = 2131165277;
			
			// aapt resource value: 0x7f07005f
			public const int llOtp = 2131165279;
			
			// aapt resource value: 0x7f070000
			public const int lookup1 = 2131165184;
			
			// aapt resource value: 0x7f070018
			public const int lvBoards = 2131165208;
			
			// aapt resource value: 0x7f07002d
			public const int messageStatusImageView = 2131165229;
			
			// aapt resource value: 0x7f07007f
			public const int mnuAddMembers = 2131165311;
			
			// aapt resource value: 0x7f070082
			public const int mnuDeleteBoard = 2131165314;
			
			// aapt resource value: 0x7f070084
			public const int mnuDeleteCache = 2131165316;
			
			// aapt resource value: 0x7f070085
			public const int mnuDeleteFollowing = 2131165317;
			
			// aapt resource value: 0x7f070081
			public const int mnuEditBoard = 2131165313;
			
			// aapt resource value: 0x7f070080
			public const int mnuShowQRCode = 2131165312;
			
			// aapt resource value: 0x7f070083
			public const int mnuUnfollow = 2131165315;
			
			// aapt resource value: 0x7f07007e
			public const int mnuViewMembers = 2131165310;
			
			// aapt resource value: 0x7f070070
			public const int mobNoView = 2131165296;
			
			// aapt resource value: 0x7f070049
			public const int msgImageView = 2131165257;
			
			// aapt resource value: 0x7f070017
			public const int myswiperefreshlayout = 2131165207;
			
			// aapt resource value: 0x7f070040
			public const int neutralImageButton = 2131165248;
			
			// aapt resource value: 0x7f070066
			public const int nextbtn = 2131165286;
			
			// aapt resource value: 0x7f07006e
			public const int noMobView = 2131165294;
			
			// aapt resource value: 0x7f070027
			public const int notag_button = 2131165223;
			
			// aapt resource value: 0x7f07003e
			public const int panicImageButton = 2131165246;
			
			// aapt resource value: 0x7f070004
			public const int path = 2131165188;
			
			// aapt resource value: 0x7f07007a
			public const int pb_photo_view = 2131165306;
			
			// aapt resource value: 0x7f070064
			public const int pbGenOtp = 2131165284;
			
			// aapt resource value: 0x7f070005
			public const int picker_fragment = 2131165189;
			
			// aapt resource value: 0x7f070031
			public const int playerLinearLayout = 2131165233;
			
			// aapt resource value: 0x7f070030
			public const int playImageButton = 2131165232;
			
			// aapt resource value: 0x7f07002c
			public const int privateTextView = 2131165228;
			
			// aapt resource value: 0x7f070047
			public const int progressBar = 2131165255;
			
			// aapt resource value: 0x7f07007b
			public const int pvf_txtDetails = 2131165307;
			
			// aapt resource value: 0x7f07003d
			public const int rateingLinearLayout = 2131165245;
			
			// aapt resource value: 0x7f07003b
			public const int ratingButtonRow = 2131165243;
			
			// aapt resource value: 0x7f070063
			public const int resendtext = 2131165283;
			
			// aapt resource value: 0x7f07003c
			public const int showRatingImageButton = 2131165244;
			
			// aapt resource value: 0x7f070037
			public const int statusBarLinearLayout = 2131165239;
			
			// aapt resource value: 0x7f07003a
			public const int statusProgressBar = 2131165242;
			
			// aapt resource value: 0x7f070028
			public const int submit_button = 2131165224;
			
			// aapt resource value: 0x7f070067
			public const int submitbtn = 2131165287;
			
			// aapt resource value: 0x7f070002
			public const int textBoardRole = 2131165186;
			
			// aapt resource value: 0x7f07007c
			public const int textBodyTextView = 2131165308;
			
			// aapt resource value: 0x7f070056
			public const int tv_code = 2131165270;
			
			// aapt resource value: 0x7f07004f
			public const int tv_email = 2131165263;
			
			// aapt resource value: 0x7f070053
			public const int tv_forgot = 2131165267;
			
			// aapt resource value: 0x7f07005a
			public const int tv_legal_info = 2131165274;
			
			// aapt resource value: 0x7f070051
			public const int tv_password = 2131165265;
			
			// aapt resource value: 0x7f070054
			public const int tv_register = 2131165268;
			
			// aapt resource value: 0x7f070058
			public const int tv_resend = 2131165272;
			
			// aapt resource value: 0x7f07001c
			public const int tvBoardName = 2131165212;
			
			// aapt resource value: 0x7f07000f
			public const int tvDetail = 2131165199;
			
			// aapt resource value: 0x7f07006b
			public const int tvEmail = 2131165291;
			
			// aapt resource value: 0x7f070013
			public const int tvEmptyBoards = 2131165203;
			
			// aapt resource value: 0x7f070014
			public const int tvEmptyMessage = 2131165204;
			
			// aapt resource value: 0x7f07005e
			public const int tvMobileNo = 2131165278;
			
			// aapt resource value: 0x7f07006a
			public const int tvName = 2131165290;
			
			// aapt resource value: 0x7f070003
			public const int tvNotificationState = 2131165187;
			
			// aapt resource value: 0x7f07000c
			public const int tvSectionTitle = 2131165196;
			
			// aapt resource value: 0x7f07000e
			public const int tvTitle = 2131165198;
			
			// aapt resource value: 0x7f070001
			public const int tvUnreadCount = 2131165185;
			
			// aapt resource value: 0x7f070060
			public const int txtWarning = 2131165280;
			
			// aapt resource value: 0x7f07003f
			public const int unhappyImageButton = 2131165247;
			
			// aapt resource value: 0x7f070074
			public const int unlinkMob = 2131165300;
			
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
			public const int add_single_member = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int board_profile_detail_fragment = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int boards_view_with_swiperefresh = 2130968580;
			
			// aapt resource value: 0x7f040005
			public const int BoardSelectorListCell = 2130968581;
			
			// aapt resource value: 0x7f040006
			public const int create_board = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int edit_profile_field = 2130968583;
			
			// aapt resource value: 0x7f040008
			public const int FileAudioMesageRow = 2130968584;
			
			// aapt resource value: 0x7f040009
			public const int FileGeneralMesageRow = 2130968585;
			
			// aapt resource value: 0x7f04000a
			public const int FileImageMesageRow = 2130968586;
			
			// aapt resource value: 0x7f04000b
			public const int FileListCell = 2130968587;
			
			// aapt resource value: 0x7f04000c
			public const int form_forgot_password = 2130968588;
			
			// aapt resource value: 0x7f04000d
			public const int form_login = 2130968589;
			
			// aapt resource value: 0x7f04000e
			public const int form_register = 2130968590;
			
			// aapt resource value: 0x7f04000f
			public const int form_verification = 2130968591;
			
			// aapt resource value: 0x7f040010
			public const int introduction = 2130968592;
			
			// aapt resource value: 0x7f040011
			public const int LinkUnlinkMobile = 2130968593;
			
			// aapt resource value: 0x7f040012
			public const int login_options = 2130968594;
			
			// aapt resource value: 0x7f040013
			public const int MemberListCell = 2130968595;
			
			// aapt resource value: 0x7f040014
			public const int MobileLink = 2130968596;
			
			// aapt resource value: 0x7f040015
			public const int NewBoard = 2130968597;
			
			// aapt resource value: 0x7f040016
			public const int ph_gallery_pg_content_item = 2130968598;
			
			// aapt resource value: 0x7f040017
			public const int ShowMoreRow = 2130968599;
			
			// aapt resource value: 0x7f040018
			public const int TextMessageRow = 2130968600;
			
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
			
			// aapt resource value: 0x7f0a0000
			public const int home_ctxmenu = 2131361792;
			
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
			
			// aapt resource value: 0x7f080000
			public const int app_name = 2131230720;
			
			// aapt resource value: 0x7f080001
			public const int board_id_hint = 2131230721;
			
			// aapt resource value: 0x7f080002
			public const int board_name_hint = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int board_permission_hint = 2131230723;
			
			// aapt resource value: 0x7f08000e
			public const int deleteFollowingWarningDetail = 2131230734;
			
			// aapt resource value: 0x7f08000c
			public const int emptyFollowingBoardList = 2131230732;
			
			// aapt resource value: 0x7f08000a
			public const int emptyOwningBoardList = 2131230730;
			
			// aapt resource value: 0x7f08000b
			public const int emptyPostingBoardList = 2131230731;
			
			// aapt resource value: 0x7f080004
			public const int err_invalid_board_id = 2131230724;
			
			// aapt resource value: 0x7f080005
			public const int err_invalid_dn = 2131230725;
			
			// aapt resource value: 0x7f080006
			public const int first_post_content = 2131230726;
			
			// aapt resource value: 0x7f080009
			public const int invalid_user_name = 2131230729;
			
			// aapt resource value: 0x7f080007
			public const int msg_created_private_Board = 2131230727;
			
			// aapt resource value: 0x7f080008
			public const int msg_created_public_Board = 2131230728;
			
			// aapt resource value: 0x7f08000d
			public const int noUnfollowingContributors = 2131230733;
			
			// aapt resource value: 0x7f080010
			public const int old_app_version_message = 2131230736;
			
			// aapt resource value: 0x7f08000f
			public const int old_app_version_title = 2131230735;
			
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
			
			// aapt resource value: 0x7f090003
			public const int MyCustomAlertDialogStyle = 2131296259;
			
			// aapt resource value: 0x7f090004
			public const int MyTheme_Dialog = 2131296260;
			
			// aapt resource value: 0x7f090000
			public const int Theme_AppTheme = 2131296256;
			
			// aapt resource value: 0x7f090002
			public const int Theme_CustomDialog = 2131296258;
			
			// aapt resource value: 0x7f090001
			public const int Theme_NoActionBar = 2131296257;
			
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
