/*
 * Holds app-wide constants and static helpers for the Android client: preference file and key
 * names, broadcast event names, server API method names and reply codes, and the board, post,
 * connection and download codes used across the program. The helpers wrap SharedPreferences reads
 * and writes, build request key strings by reordering and substituting pieces in Unify, sign
 * content with HMAC-SHA256, keep a per-install GUID and validate user input with length checks
 * plus regular expressions. Board and post helpers write through the passed DAL to keep each Board
 * row's last-post time, excerpt and unread count in step with its Post rows, and they start sync
 * or app services through the passed Instance. The class keeps no mutable static state: every
 * field is const or static readonly, and persistent values live in SharedPreferences, the
 * Xamarin.Auth account store and the local database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Android.Preferences;
using System.Security.Cryptography;
using Android.Content;
using Android.Media;
using Xamarin.Auth;
using Android.App;
using Android.Net;
using Android.Content.PM;
using System.Net;
using System.Text.RegularExpressions;
using Android.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.WindowsAzure.MobileServices;
using SQLite;

namespace SeldeMex
{
    /* Reply codes from Server
        OK = 200
        NoContent = 273
        Conflict = 274
        InternalServerError = 275
        UpdateConflict = 276
        RollbackError = 277
        LimitReached = 278
    */

    /* Local Error Codes
        WebException = 495
        Exception = 496
        Local Database Error = 497
        Bad response data = 498
        Operation Timed Out = 499
    */
    

    public static class Global
    {
        #region Copynabasble Queries
        /// <summary>
        /// Four backup choice codes numbered 1 through 4.
        /// </summary>
        public const int BCNeverBackup = 1;
        public const int BCAlwaysBackup = 2;
        public const int BCBackupIfPrimaryFails = 3;
        public const int BCOnlyBackup = 4;

        /// <summary>
        /// Subscription codes stored on Board rows; FollowAlreadyFollowedBoard and
        /// CreateAlreadyCreatedBoard both set Subscription to BSPaid.
        /// </summary>
        public const string BSFree = "f";
        public const string BSPaid = "p";

        // Return Type
        public const int RTZero = 0;
        public const int RTOne = 1;
        public const int RTTwo = 2;
        public const int RTThree = 3;
        public const int RTFour = 4;
        public const int TRFive = 5;

        // Intervals
        public const int TISynchUpdatesInSec = 5 * 60;
        /// <summary>
        /// Intervals are in seconds, so 5 * 60 gives 300 seconds, five minutes.
        /// </summary>
        public const int TIFailedPostRetryInSec = 5 * 60;

        
        //Image extensions
        public const string IEProfile = ".jpg";
        /// <summary>
        /// Profile images use the .jpg extension and QR code images use .png.
        /// </summary>
        public const string IEQRCode = ".png";

        //Preferences and Keys
        public const string PNGeneral = "General";

        //User Types
        public const int UTNone = 0;
        public const int UTCustom = 1;
        public const int UTOther = 2;
        public const int UTNotVerified = 3;



        // Cordintaor prefs
        public const string PKUserId = "UserId";
        /// <summary>
        /// Keys stored in the preferences file named by PNGeneral; the last-logged-in and
        /// push-notification helpers below read and write some of them through the typed Get/Set
        /// wrappers.
        /// </summary>
        public const string PKToken = "Token";
        public const string PKReloginUserId = "ReloginUserId";
        public const string PKPassword = "Password";
        public const string PKNotLoggedinYet = "NotLoggedinYet";
        public const string PKLastLoginInfo = "LastLoginInfo";
        public const string PKAppServiceRootUrl = "AppServiceRootUrl";
        public const string PKNotificationToken = "NotificationToken";
        public const string PKRegisterForPushnotification = "RegisterForPushnotification";
        public const string PKLastLoggedinUserId = "LastLoggedinUserId";
        public const string PKLastLoggedinGroupId = "LastLoggedinGroupId";
        /// <summary>
        /// The key is stored under the short name "LDBVC"; LocalDBVersionCode further down is a
        /// string, so a value kept under this key is text, not an int.
        /// </summary>
        public const string PKLocalDBVersionCode = "LDBVC";
        public const string PKTextAsImageTheme = "TextAsImageTheme";
        public const string PKTextAsImageWatermarkAlpha = "TextAsImageWatermarkAlpha";
        public const string PKLastCustomLoginEmail = "LastCustomLoginEmail";
        public const string PKIsAppRateInitiatedOnThisDevice = "IsAppRateInitiatedOnThisDevice";
        public const string PKLatestAppVersion = "LatestAppVersion";
        public const string PKFeedbackIDs = "FeedbackIDs";
        public const string PKFeedback3rdBtn = "Feedback3rdBtn";
        public const string PKUpdateRequiredMessage = "UpdateRequiredMessage";
        public const string PKServiceIDs = "ServiceIDs";




        /// <summary>
        /// Service name under which Xamarin.Auth accounts are listed and saved in GetReloginUser
        /// and ResetPassword; changing it hides every account stored under the old name.
        /// </summary>
        public static readonly string ApplicationId = "677ca20f-54d4-4e45-be37-623c61cdd286";
        public static readonly string SyncUpdates = "sync-update";
        public static readonly string SyncBoards = "sync-board-info";
        /// <summary>
        /// static readonly rather than const, so other assemblies read the value when it is used
        /// instead of baking a copy in at their build.
        /// </summary>
        public static readonly int ASCFree = 1;
        public static readonly int ASCBusy = 2;

        // Broadcast Event Types
        public const string BRGlobal = "Global";
        /// <summary>
        /// Event names for broadcasts sent within the app; sender and receiver only meet if both
        /// use the same string.
        /// </summary>
        public const string BRBoardsUpdated = "BoardsUpdated";
        public const string BRPostUpdated = "PostUpdated";
        public const string BRBoardUnsubscribed = "BoardUnsubscribed";
        public const string BRProfilePictureUpdated = "ProfilePictureUpdated";
        public const string BRProfileUpdated = "ProfileUpdated";
        public const string BRGiveUpPostingRight = "GiveUpPostingRight";
        public const string BRPostRightAcquired = "PostRightAcquired";
        public const string BROwnershipAcquired = "OwnershipAcquired";
        public const string BROwnershipTakenOver = "OwnershipTakenOver";
        public const string BRBoardMembershipChanged = "BoardMembershipChanged";
        public const string BRPostRightTakenOff = "PostRightTakenOff";
        public const string BRNewPostReceived = "NewPostReceived";
        public const string BRPostRightRevoked = "PostRightRevoked";
        public const string BRPostSendFailed = "PostSendFailed";
        public const string BRPasswordIsReset = "PasswordIsReset";
        public const string BRLogout = "Logout";
        public const string BRPostRateDataUpdated = "PostRateDataUpdated";
        public const string BRBoardSubscribed = "BoardSubscribed";
        public const string BRBoardMemberEdited = "BoardMemberEdited";
        public const string BRBoardMemberAdded = "BoardMemberAdded";
        public const string BRMemberRemoved = "MemberRemoved";
        public const string BRNoNewAnnoucement = "NoNewAnnouncement";
        public const string BRInfoMessage = "InfoMessage";
        public const string BRSyncOperationStarted = "SyncOperationStarted";
        public const string BRSyncOperationCompleted = "SyncOperationCompleted";
        public const string BRPostDeleted = "PostDeleted";

        // API Response Codes
        public const int ARCOk = 200;
        public const int ARCBadRequest = 271;
        public const int ARCForbidden = 272;
        public const int ARCNoContent = 273;
        public const int ARCConflict = 274;
        public const int ARCInternalServerError = 275;
        public const int ARCUpdateConflict = 276;
        public const int ARCRollbackError = 277;
        public const int ARCLimitReached = 278;
        public const int ARCAppVersionNotSupported = 280;

        /// <summary>
        /// Codes 495 to 499 are set on the device, not by the server; GetDefaultErrorMessage turns
        /// 499 into a timeout message even though the constant is named OperationCanceled.
        /// </summary>
        public const int ARCWebException = 495;
        public const int ARCException = 496;
        public const int ARCLocalDBError = 497;
        public const int ARCBadResponseData = 498;
        public const int ARCOperationCanceled = 499;

        // Connection Types
        public const int CTNone = 0;
        /// <summary>
        /// Values returned by GetInternetConnectionType; CTNone is 0, so a zeroed int reads as no
        /// connection.
        /// </summary>
        public const int CTMobile = 1;
        public const int CTWifi = 2;

        // Post Status
        public const int PSPostReceived = -6; //(when boardtype is auto)
        /// <summary>
        /// Post status codes run from -6 up to -1 and are all negative.
        /// </summary>
        public const int PSWaiting = -5;
        public const int PSInitializing = -4;
        public const int PSFinalizing = -3;
        public const int PSSuccess = -2;
        public const int PSFailed= -1;

        // Services Names
        public const string ApiLogin = "Login";
        public const string ApiCustomLogin = "CustomLogin";
        public const string ApiRelogin = "Relogin";
        public const string ApiRegister = "Register";
        public const string ApiSendAccountPassword = "SendAccountPassword";
        public const string ApiGetMyBoards = "GetMyBoards";
        public const string ApiGetMyBoardProfiles = "GetMyBoardProfiles";
        public const string ApiGetUpdatesUrl = "GetUpdatesUrl";
        public const string ApiCreateBoard = "CreateBoard";
        public const string ApiPostMessage = "PostMessage";
        public const string ApiGetBoardDetails = "GetBoardDetails";
        public const string ApiUpdateBoardProfile = "UpdateBoardProfile";
        public const string ApiFollowBoard = "FollowBoard";
        public const string ApiUnfollowBoard = "UnfollowBoard";
        public const string ApiUpdateLocalDisplayName = "UpdateLocalDisplayName";
        public const string ApiGetProfileImageUrl = "GetProfileImageUrl";
        public const string ApiProfilePictureUpdated = "ProfilePictureUpdated";
        public const string ApiGeneratePostRightOTP = "GeneratePostRightOTP";
        public const string ApiAcquirePostRight = "AcquirePostRight";
        public const string ApiGetPostRightUsers = "GetPostRightUsers";
        public const string ApiRevokePostingRight = "RevokePostingRight";
        public const string ApiGiveUpPostingRight = "GiveUpPostingRight";
        public const string ApiRemoveProfilePicture = "RemoveProfilePicture";
        public const string ApiGenerateOwnershipOTP = "GenerateOwnershipOTP";
        public const string ApiAcquireOwnership = "AcquireOwnership";
        public const string ApiGetMembershipType = "GetMembershipType";
        public const string ApiDeleteBoard = "DeleteBoard";
        public const string ApiGetBaseIndex = "GetBaseIndex";
        public const string ApiResetPassword = "ResetPassword";
        public const string ApiGetLatestPostIdsForBoard = "GetLatestPostIdsForBoard";
        public const string ApiInitRegistration = "InitRegistration";
        public const string ApiResentVerificationCode = "ResendVerificationCode";
        public const string ApiRateThePost = "RateThePost";
        public const string ApiGetPostRatings = "GetPostRatings";
        public const string ApiAddBoardMember = "AddBoardMember";
        public const string ApiBulkAddBoardMembers = "BulkAddBoardMembers";
        public const string ApiDeleteBoardMember = "DeleteBoardMember";
        public const string ApiGetBoardMembers = "GetBoardMembers";
        public const string ApiEditBoardMember = "EditBoardMember";
        public const string ApiGetFollowCount = "GetFollowerCount";
        public const string ApiRegisterForPushNotification = "RegisterForPushNotification";
        public const string ApiLogout = "Logout";
        public const string ApiGenerateMobileLinkOtp = "GenerateMobileLinkOtp";
        public const string ApiLinkUserMobile = "LinkUserMobile";
        public const string ApiRemoveUserMobile = "RemoveUserMobile";
        public const string ApiResendMobileLinOtp = "ResendMobileLinkOtp";
        
        // Board Access Type
        public const string BAPublic = "pu";
        /// <summary>
        /// The same "pu" and "pr" strings are matched literally in ConvertToLocalBoardType and
        /// produced by ConvertToServerBoardType.
        /// </summary>
        public const string BAPrivate = "pr";


        public const int AppVersionIdentifier = 22;
        /// <summary>
        /// Kept as a string, unlike AppVersionIdentifier, so it is compared or stored as text.
        /// </summary>
        public const string LocalDBVersionCode = "24";
        public const int MinimumPostCountBeforeFeedback = 25;

        // Endpoints
        public const string EPRoot = "https://api-host.example/";
        /// <summary>
        /// EPRootApi is EPRoot with "api/" appended, folded into one constant at compile time, so
        /// changing EPRoot moves both.
        /// </summary>
        public const string EPRootApi = EPRoot + "api/";
        public const string EPOpenStorage = "https://open-storage.example/";
        public const string EPCloseStorage = "https://closed-storage.example/";
        public const string EPPublicProfileStorage = "https://media-store.example/sys-public-profile-pictures/";
        public const string EPPrivateProfileStorage = "https://media-store.example/sys-private-profile-pictures/";
        
        // Post direction Post List Adapter
        public const int PDIncoming = 1;
        /// <summary>
        /// Direction values for entries in the post list adapter: 1 incoming, 2 outgoing.
        /// </summary>
        public const int PDOutgoing = 2;

        // Media Automatic Download Levels
        public const int MDAlways = 1;
        public const int MDWifi = 2;
        public const int MDMobile = 3;
        public const int MDNever = 4;

        // Operation types in send receive service
        public const int OTOwner = 1;
        public const int OTPost = 2;
        public const int OTFollow = 3;
        public const int OTDeleted = 4;
        public const int OTMemberRemoved = 5;


        public const int OTNone = -1;

        public const int AppPlatform = 1;


        // Local api
        public const string LocalApiDeletePosts = "DeleteLocalPosts";

        // Extras of the completion broadcasts, under the names AppService's own result intents use
        public static readonly string ExtraCode = StringTable.Get(2494);
        public static readonly string ExtraKey = StringTable.Get(2506);
        /// <summary>
        /// Extra names used alongside ExtraCode and ExtraKey in the completion broadcasts.
        /// </summary>
        public const string ExtraParam = "param";
        public const string ExtraParamSuppressRetry = "suppressRetry";

        // Local database file name and schema status per user
        public const string EmailDomainWithDotNet = "@";
        public const string ProfileKeys = "ProfileKeys";
        /// <summary>
        /// DBInitStatusPrefix, the Complete key and the three stage names label the local database
        /// schema setup status per user.
        /// </summary>
        public const string DBInitStatusPrefix = "DBInitStatus";
        public const string DBInitStatusCompleteKey = "Complete";
        public const string InitStage_One = "StageOne";
        public const string InitStage_Two = "StageTwo";
        public const string InitStage_Three = "StageThree";

        public const string PREFERENCE_GROUP_AUTO_INSTALL = "AutoInstall";

        #endregion

        #region static method
        /// <summary>
        /// Opens the named preferences file in private mode and returns the stored string, or
        /// defValue when the key is absent; the using block disposes the Java wrapper after each
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStringPreference(string prefName, string prefKey, string defValue)
        {
            using (var pref = Android.App.Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
            {
                return pref.GetString(prefKey, defValue);
            }
        }

        /// <summary>
        /// Commit writes synchronously before returning; the method reports true once Commit has
        /// run and false only when an exception is caught, so callers may ignore the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetStringPreference(string prefName, string prefKey, string value)
        {
            try
            {
                using (var pref = Android.App.Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
                {
                    using (var prefEditor = pref.Edit())
                    {
                        prefEditor.PutString(prefKey, value);
                        prefEditor.Commit();
                        return true;
                    }
                }
            }catch(Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Same pattern as GetStringPreference for an int value; defValue comes back when the key
        /// is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetIntPreference(string prefName, string prefKey, int defValue)
        {
            using (var pref = Android.App.Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
            {
                return pref.GetInt(prefKey, defValue);
            }
        }

        /// <summary>
        /// Int counterpart of SetStringPreference, with the same synchronous Commit and the same
        /// true-or-false-on-exception result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetIntPreference(string prefName, string prefKey, int value)
        {
            try
            {
                using (var pref = Android.App.Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
                {
                    using (var prefEditor = pref.Edit())
                    {
                        prefEditor.PutInt(prefKey, value);
                        prefEditor.Commit();
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Bool read with defValue as fallback; IsPushNotificationRegistrationPending relies on it
        /// returning false for a missing key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetBoolPreference(string prefName, string prefKey, bool defValue)
        {
            using (var pref = Android.App.Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
            {
                return pref.GetBoolean(prefKey, defValue);
            }
        }

        /// <summary>
        /// Bool counterpart of the setters above; SetRegisterForPushNotification discards its
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetBoolPreference(string prefName, string prefKey, bool value)
        {
            try
            {
                using (var pref = Android.App.Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
                {
                    using (var prefEditor = pref.Edit())
                    {
                        prefEditor.PutBoolean(prefKey, value);
                        prefEditor.Commit();
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Picks the unit by size: under 1024 bytes gives exact bytes, under 1 MiB gives whole KB
        /// by integer division, otherwise MB with one decimal. For example, 5000 bytes gives 5000 /
        /// 1024 = 4, so "4 KB", and 3,500,000 bytes gives 3.34, printed as "3.3 MB".
        /// FileInfo.Length throws FileNotFoundException when the path does not exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFileSizeText(string filePath)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
            if (fi.Length < 1024)
            {
                return fi.Length + " bytes";
            }
            else if (fi.Length < 1024 * 1024)
            {
                return fi.Length / (1024) + " KB";
            }
            else
            {
                return (fi.Length / (1024d * 1024d)).ToString("0.0") + " MB";
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRequestParameters()
        {
            // Joins the five pieces in the order 2, 1, 4, 0, 3 and then applies three
            // find-and-replace pairs from the second array, the first item of each pair replaced
            // by the second.
            string str = Unify(new[] { "KEY_PART_E1", "KEY_PART_E2", "KEY_PART_E3", "KEY_PART_E4", "KEY_PART_E5" }, new[] { 2, 1, 4, 0, 3 }, new[] {
                "KEY_PART_H1", "KEY_PART_H2",
                "KEY_PART_H3", "KEY_PART_H4",
                "KEY_PART_H5", "KEY_PART_H6" });

            return str;
        }

        /// <summary>
        /// Computes an HMAC-SHA256 of message keyed with the UTF-8 bytes of value and returns the
        /// 32-byte digest as a 44-character Base64 string; message is the data and value is the
        /// key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateValue(String message, String value)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] keyByte = encoding.GetBytes(value);
            byte[] messageBytes = encoding.GetBytes(message);
            using (var hmacsha256 = new HMACSHA256(keyByte))
            {
                byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
                return Convert.ToBase64String(hashmessage);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRequestParameters2()
        {
            // Uses only reordering, in the order 3, 0, 1, 4, 2, with no replacement step.
            string str = Unify(new[] { "KEY_PART_F1", "KEY_PART_F2", "KEY_PART_F3", "KEY_PART_F4", "KEY_PART_F5" }, new[] { 3, 0, 1, 4, 2 });
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRequestParameters3_av22(string content)
        {
            // Builds a key with order 4, 1, 3, 0, 2 plus three replacement pairs, then returns
            // CreateValue(content, key), the Base64 HMAC of content under that key.
            string str = CreateValue(content, Unify(new[] { "KEY_PART_G1", "KEY_PART_G2", "KEY_PART_G3", "KEY_PART_G4", "KEY_PART_G5" }, new[] { 4, 1, 3, 0, 2 }, new[] {
                "KEY_PART_J1", "KEY_PART_J2",
                "KEY_PART_J3", "KEY_PART_J4",
                "KEY_PART_J5", "KEY_PART_J6" }));
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRequestParameters0()
        {
            // Same order and pair layout as GetRequestParameters, with several pieces and
            // replacement values swapped for others.
            string str = Unify(new[] { "KEY_PART_K1", "KEY_PART_E2", "KEY_PART_K2", "KEY_PART_K3", "KEY_PART_E5" }, new[] { 2, 1, 4, 0, 3 }, new[] {
                "KEY_PART_H1", "KEY_PART_K4",
                "KEY_PART_K5", "KEY_PART_H4",
                "KEY_PART_K6", "KEY_PART_K7" });
            return str;
        }

        /// <summary>
        /// Appends element[i] for each index i in segment, in segment order, so indices may repeat
        /// or be left out; an empty segment gives "", and an index outside element throws
        /// IndexOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Unify(string[] element, int[] segment)
        {
            string result = "";
            foreach (int current in segment)
            {
                result += element[current];
            }
            return result;
        }

        /// <summary>
        /// Reads hash as consecutive (find, replace) pairs applied left to right after the reorder,
        /// so a later pair sees the output of earlier ones; an odd-length hash makes hash[i + 1]
        /// throw on its last item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Unify(string[] element, int[] segment, string[] hash)
        {
            string result = "";
            result = Unify(element, segment);
            for (int i = 0; i < hash.Length; i += 2)
            {
                result = result.Replace(hash[i], hash[i + 1]);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LockScreenOrientation(Activity act)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReleaseScreenOrientationLock(Activity act)
        {
        }

        #endregion

        #region Installation Id

        /// <summary>
        /// Returns a GUID kept for this install in the "preferencies" file, a file separate from
        /// PNGeneral. The value is stored as a JSON object whose installation_id field holds the
        /// GUID. If nothing is stored or the text fails to parse, a new GUID is made and saved in
        /// the same JSON form, so later calls parse it back and return the same value until app
        /// data is cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetInstallationId()
        {
            string Id = null;

            using (var prefs = Android.App.Application.Context.GetSharedPreferences("preferencies", FileCreationMode.Private))
            {
                var data = prefs.GetString("installation_id", null);

                global::Windows.Data.Json.JsonValue value;
                // The null check comes first, so TryParse never receives null on a first run.
                if (data != null && global::Windows.Data.Json.JsonValue.TryParse(data, out value))
                    Id = value.Get("installation_id").AsString();

                if (Id == null)
                {
                    Id = System.Guid.NewGuid().ToString();
                    string serializedData = new global::Windows.Data.Json.JsonObject().Set("installation_id", Id).Stringify();

                    using (var prefsEditor = prefs.Edit())
                    {
                        prefsEditor.PutString("installation_id", serializedData);
                        prefsEditor.Commit();
                    }
                }
            }
            return Id;
        }
        #endregion

        #region Last LoggedInUserID
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetLastLoggedinUserId(string userId)
        {
            // Stored under PKLastLoggedinUserId in the General file; GetLastLoggedinUserId returns
            // an empty string until this is called.
            return SetStringPreference(PNGeneral, PKLastLoggedinUserId, userId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLastLoggedinUserId()
        {
            return GetStringPreference(PNGeneral, PKLastLoggedinUserId, string.Empty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetLastLoggedinGroupId(int groupId)
        {
            // The group id is stored as text, not with SetIntPreference, so GetLastLoggedinGroupId
            // has to parse it back.
            return SetStringPreference(PNGeneral, PKLastLoggedinGroupId, groupId.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetLastLoggedinGroupId()
        {
            // An empty or missing value gives 0; non-numeric text under this key makes int.Parse
            // throw FormatException.
            string str = GetStringPreference(PNGeneral, PKLastLoggedinGroupId, string.Empty);
            int id = 0;
            if (!string.IsNullOrEmpty(str))
            {
                id = int.Parse(str);
            }
            return id;
        }
        #endregion

        #region AlarmManager
       /// <summary>
       /// Rebuilds the sync service intent with request code 1234509876 and NoCreate, so GetService
       /// returns the matching PendingIntent or null without creating one. Android matches
       /// PendingIntents on the request code and intent identity, not on extras. When one is found
       /// it is removed from AlarmManager and then cancelled, so it can no longer be fired.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CancelSyncUpdateAlarm(string loggedInUserId, Instance inst)
        {
            using (AlarmManager manager = (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService))
            using (var i = new Intent(Android.App.Application.Context, inst.TypeSyncService)
                            .PutExtra("user_id", loggedInUserId)
                            .PutExtra("sync_type", Context.AlarmService))
            using (var pendingIntent = PendingIntent.GetService(Android.App.Application.Context, 1234509876, i, PendingIntentFlags.NoCreate))
            {
                if (pendingIntent != null)
                {
                    manager.Cancel(pendingIntent);
                    pendingIntent.Cancel();
                }
            }
        }
        #endregion

        #region Notification
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveAllNotifications()
        {
            // CancelAll removes every notification this app has posted, from any part of the
            // program.
            using (Android.App.NotificationManager mgr = (Android.App.NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService))
            {
                mgr.CancelAll();
            }
        }
        #endregion

        #region Network utils
        /// <summary>
        /// Maps the active network to a CT code: null or not connected gives CTNone, Wi-Fi or WiMAX
        /// gives CTWifi and any other type gives CTMobile. If anything throws, the method also
        /// returns CTMobile, not CTNone, so callers that gate downloads on Wi-Fi treat an error as
        /// a mobile connection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetInternetConnectionType()
        {
            try
            {
                using (ConnectivityManager connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService))
                using (NetworkInfo networkInfo = connectivityManager.ActiveNetworkInfo)
                {
                    if (networkInfo == null || !networkInfo.IsConnected) return CTNone;
                    if (networkInfo.Type == ConnectivityType.Wifi || networkInfo.Type == ConnectivityType.Wimax)
                    {
                        return CTWifi;
                    }
                    else
                    {
                        return CTMobile;
                    }
                }
            }
            catch (Exception)
            {
            }

            return CTMobile;
        }
        #endregion

        #region Push Notification
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPushNotificationRegistrationPending()
        {
            // True means a push registration is still waiting to be done; a missing key reads as
            // false.
            return GetBoolPreference(PNGeneral, PKRegisterForPushnotification, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNotificationToken()
        {
            // Returns an empty string when no token has been saved.
            return GetStringPreference(PNGeneral, PKNotificationToken, string.Empty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetRegisterForPushNotification(bool flag)
        {
            // The Set result is discarded, so a failed write is not reported.
            SetBoolPreference(PNGeneral, PKRegisterForPushnotification, flag);
        }
        #endregion

        #region
        /// <summary>
        /// Saves the post and, only when SaveItem returns 1 (insert), refreshes the board's summary
        /// from the board's newest post by SerialNo, which need not be the post just saved.
        /// SaveItem returning 0 or any other value gives false with the Board row untouched. The
        /// excerpt is the first 200 characters of a text post, "Image" for an image, "Voice note"
        /// for audio with zero duration and "Audio" otherwise; other types leave it empty. For
        /// example, a 350-character text post yields its first 200 characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AddPost(Post post, DAL dal)
        {
            int res = dal.SaveItem<Post>(post);

            if (res == 0) return false;
            else if (res == 1) //Insert
            {
                string message = string.Empty;
                DateTime postedAt;

                PostQuickDetail qd = dal.QueryRecord<PostQuickDetail>("Select Type, AudioDurationInMs, Content, id, PostedAt From Post Where SerialNo = (Select Max(SerialNo) From Post Where BoardId=?)", new[] { post.BoardId });
                // ID 0 means no post row matched, so the board's last-post time falls back to
                // DateTime.MinValue and the excerpt to empty.
                if (qd.ID == 0)
                {
                    postedAt = DateTime.MinValue;
                    message = string.Empty;
                }
                else
                {
                    postedAt = qd.PostedAt;
                    switch (qd.Type)
                    {
                        case SeldeMex.PostType.Text:
                            message = qd.Content.Length > 200 ? qd.Content.Substring(0, 200) : qd.Content;
                            break;
                        case SeldeMex.PostType.Image:
                            message = "Image";
                            break;
                        case SeldeMex.PostType.Audio:
                            message = qd.AudioDurationInMs == 0 ? "Voice note" : "Audio";
                            break;
                        default:
                            break;
                    }
                }

                // UnreadCount is raised by one only for an unread post; a post already read
                // updates the summary without changing the count.
                if (!post.IsRead)
                {
                    // LastPostQuickDetailId is the newest post's ID, the post whose time and
                    // excerpt were written.
                    dal.ExecuteScalerValue<int>("Update Board Set LastPostAt=?, LastPostExcerpt=?, UnreadCount=UnreadCount+1, LastPostQuickDetailId=? Where Key=?", new object[] { postedAt, message, qd.ID, post.BoardId });
                }
                else
                {
                    dal.ExecuteScalerValue<int>("Update Board Set LastPostAt=?, LastPostExcerpt=?, LastPostQuickDetailId=? Where Key=?", new object[] { postedAt, message, qd.ID, post.BoardId });
                }

                return true;
            }

            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetMediaAutoDownloadSetting()
        {
            string setting;
            // Reads "prefAutoSaveMedia" as a string from the app's default shared preferences, not
            // from PNGeneral, with "1" (MDAlways) as default.
            using (var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context))
            {
                setting = prefs.GetString("prefAutoSaveMedia", MDAlways.ToString());

            }
            // int.Parse throws FormatException if the stored text is not a number.
            return int.Parse(setting);
        }
        #endregion

        #region Board utils 
        /// <summary>
        /// Saves a followed board locally as Type 3, paid and marked to sync, and only if SaveItem
        /// returns non-zero sends two commands to the sync service: "sync" for the board itself and
        /// "syncpost" for its latest posts. The two intents name the board extra boardId and
        /// BoardId respectively, with different casing. A failed save starts no service and returns
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool FollowAlreadyFollowedBoard(Instance inst, Android.Content.Context context, DAL dal, string boardId, string dn, string boardType, string storageNameSuffix)
        {
            Board board = new Board();
            board.Type = 3; // Already Owned Followed Board
            board.Key = boardId;
            board.Dn = dn;
            board.AccessType = boardType;
            board.StorageNameSuffix = storageNameSuffix;
            board.Subscription = BSPaid;
            board.IsMarkedToSync = true;
            
            if (dal.SaveItem<Board>(board) != 0)
            {
                //Sync Board
                Android.Content.Intent intent1 = new Android.Content.Intent(context, inst.TypeSyncService);
                intent1.PutExtra(StarterService.ServiceCmdKey, "sync");
                intent1.PutExtra("boardId", boardId);
                inst.InitService(intent1);

                //Sync Latest posts
                SyncLatestPosts slp = new SyncLatestPosts();
                slp.Key = boardId;
                slp.BoardAccessType = boardType;

                // The SyncLatestPosts row is saved before the syncpost request is sent, and its
                // SaveItem result is not checked.
                dal.SaveItem<SyncLatestPosts>(slp);

                Android.Content.Intent intent = new Android.Content.Intent(context, inst.TypeSyncService);
                intent.PutExtra(StarterService.ServiceCmdKey, "syncpost");
                intent.PutExtra("BoardId", boardId);
                intent.PutExtra("BoardAccessType", boardType);
                inst.InitService(intent);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Like FollowAlreadyFollowedBoard but stores Type 1 whatever boardType holds, sends only
        /// the "sync" command and writes no SyncLatestPosts row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CreateAlreadyCreatedBoard(Instance inst, Android.Content.Context context, DAL dal, string boardId, string dn, string boardType, string storageNameSuffix)
        {
            Board board = new Board();
            board.Type = 1; // Already Owned Created Board
            board.Key = boardId;
            board.AccessType = boardType;
            board.StorageNameSuffix = storageNameSuffix;
            board.Dn = dn;
            board.Subscription = BSPaid;
            board.IsMarkedToSync = true;

            if (dal.SaveItem<Board>(board) != 0)
            {
                //Sync Board
                Android.Content.Intent intent1 = new Android.Content.Intent(context, inst.TypeSyncService);
                intent1.PutExtra(StarterService.ServiceCmdKey, "sync");
                intent1.PutExtra("boardId", boardId);
                inst.InitService(intent1);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the stored account for ApplicationId into the ref arguments; with several accounts
        /// the last one enumerated wins, and with none both arguments keep the values the caller
        /// passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetReloginUser(ref string userId, ref string password)
        {
            IEnumerable<Account> accounts = AccountStore.Create(Android.App.Application.Context).FindAccountsForService(ApplicationId);
            foreach (Account account in accounts)
            {
                userId = account.Username;
                password = account.Properties["ê¦ç±µó¨¤ó¦ðº«ñÃô"];
            }
        }

        /// <summary>
        /// Maps server board types to local codes: "pu" 1, "pr" 2, "cl" 3, "cr" 4; any other
        /// string, including a different case or null, gives -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ConvertToLocalBoardType(string type)
        {
            int nType = -1;
            if (type == "pu")
            {
                nType = 1; //Owned Created Public
            }
            else if (type == "pr")
            {
                nType = 2; //Owned Crated Private
            }
            else if (type == "cl")
            {
                nType = 3; // all followed
            }
            else if (type == "cr")
            {
                nType = 4; //Owned members board
            }
            return nType;
        }

        /// <summary>
        /// Updates the stored password of the first account whose Username equals loggedInUserId
        /// and saves it back under ApplicationId; if no account matches, nothing is saved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ResetPassword(string loggedInUserId, string newPassword)
        {
            IEnumerable<Account> accounts = AccountStore.Create(Android.App.Application.Context).FindAccountsForService(ApplicationId);
            foreach (Account account in accounts)
            {
                if (account.Username == loggedInUserId)
                {
                    account.Properties["ê¦ç±µó¨¤ó¦ðº«ñÃô"] = newPassword;
                    AccountStore.Create(Android.App.Application.Context).Save(account, ApplicationId);
                    return;
                }
            }
        }

        #endregion

        /// <summary>
        /// Maps a reply code to a user-facing message. 275 and 276 share one message, while 401 and
        /// 500 are plain HTTP statuses. Codes not listed, such as 200, 273, 274, 278, 280, 496 and
        /// 497, return an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDefaultErrorMessage(int code)
        {
            string error = string.Empty;
            switch (code)
            {
                case ARCBadRequest://271:
                    error = "Something went wrong with the request";
                    break;
                case ARCForbidden://272:
                    error = "You are not permitted to do this operation";
                    break;
                case ARCInternalServerError:
                case ARCUpdateConflict:
                    error = "Something went wrong in the server";
                    break;
                case ARCWebException://495:
                    error = "Network problem";
                    break;
                case ARCBadResponseData://498:
                    error = "Something went wrong with the received data from the server";
                    break;
                case ARCOperationCanceled://499:
                    error = "Connection timeout. Try again!";
                    break;
                case 401:
                    error = "Authorization failed";
                    break;
                case 500:
                    error = "The server could not process the request. Try again later";
                    break;
                case 0:
                    error = "Something went wrong in the application";
                    break;
                default:
                    break;
            }

            return error;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ResetBoardUnreadCount(string boardId, DAL dal)
        {
            // The board is matched on Key; the method returns true whether or not any row matched.
            dal.ExecuteScalerValue<int>("Update Board Set UnreadCount=0 Where Key=?", new object[] { boardId });
            return true;
        }

        /// <summary>
        /// Recomputes the board's last-post time, excerpt and quick-detail id from the newest
        /// remaining post by SerialNo, using the same excerpt rules as AddPost. It leaves
        /// UnreadCount alone. With no posts left, the board gets DateTime.MinValue, an empty
        /// excerpt and id 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UpdateBoardPostSummary(string boardId, DAL dal)
        {
            string message = string.Empty;
            DateTime postedAt;
            int postSerialNo = 0;

            PostQuickDetail qd = dal.QueryRecord<PostQuickDetail>("Select Type, AudioDurationInMs, Content, id, PostedAt From Post Where SerialNo = (Select Max(SerialNo) From Post Where BoardId=?)", new object[] { boardId });
            if (qd.ID == 0)
            {
                postedAt = DateTime.MinValue;
                message = string.Empty;
            }
            else
            {
                postedAt = qd.PostedAt;
                postSerialNo = qd.ID;
                switch (qd.Type)
                {
                    case SeldeMex.PostType.Text:
                        message = qd.Content.Length > 200 ? qd.Content.Substring(0, 200) : qd.Content;
                        break;
                    case SeldeMex.PostType.Image:
                        message = "Image";
                        break;
                    case SeldeMex.PostType.Audio:
                        message = qd.AudioDurationInMs == 0 ? "Voice note" : "Audio";
                        break;
                    default:
                        break;
                }
            }

            dal.ExecuteScalerValue<int>("Update Board Set LastPostAt=?, LastPostExcerpt=?, LastPostQuickDetailId=? Where Key=?", new object[] { postedAt, message, postSerialNo, boardId });

            return true;
        }
        /// <summary>
        /// Asks the app service to fetch board details for boardId; the request is only queued
        /// through inst.InitService, so nothing is checked before this method returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CrossCheckBoardMembership(Android.Content.Context context, string boardId, Instance inst)
        {
            Android.Content.Intent intent = new Android.Content.Intent(context, inst.TypeAppService);
            intent.PutExtra("ApiMethod", "GetBoardDetails");
            intent.PutExtra("boardId", boardId);

            inst.InitService(intent);
        }

        /// <summary>
        /// Inverse of ConvertToLocalBoardType: 1 "pu", 2 "pr", 3 "cl", 4 "cr"; any other number
        /// gives an empty string. For example, "cr" becomes 4 and 4 becomes "cr" again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConvertToServerBoardType(int type)
        {
            string nType = string.Empty;
            switch (type)
            {
                case 1: //Owned Created Public
                    nType = "pu";
                    break;
                case 2: //Owned Crated Private
                    nType = "pr";
                    break;
                case 3: // all followed
                    nType = "cl";
                    break;
                case 4: //Owned members board
                    nType = "cr";
                    break;
            }

            return nType;
        }

        /// <summary>
        /// Rejects addresses over 50 characters, then requires a local part of word characters,
        /// dots, hyphens or plus signs, one or more dot-ended domain labels and a final part of 2
        /// to 4 ASCII letters. An empty string fails the match and returns false; a final part of
        /// five letters also fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmailValid(string email)
        {
            if (email.Length > 50)
            {
                return false;
            }
            if (string.IsNullOrEmpty(email) || !Regex.IsMatch(email, @"^([\w\.\-\+_]+)@([\w\-]+\.)+([a-zA-Z]{2,4})$"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires 6 to 20 characters made only of ASCII letters and digits, with at least one of
        /// each: "abc123" passes, while "abcdef" (no digit) and "abc12!" (symbol) fail.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPasswordValid(string pwd)
        {
            if (pwd.Length < 6 || pwd.Length > 20)
            {
                return false;
            }

            if (!Regex.IsMatch(pwd, @"^(?=.*\d)(?=.*[a-zA-Z])([a-zA-Z0-9])+$", RegexOptions.IgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires 3 to 40 characters, starting with an ASCII letter and followed by letters,
        /// digits, underscores, hyphens or any whitespace, tabs and newlines included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDisplayNameValid(string dn)
        {
            if (dn.Length < 3 || dn.Length > 40)
            {
                return false;
            }

            if (!Regex.IsMatch(dn, @"^[a-zA-Z][a-zA-Z0-9_\-\s]*$"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires 3 to 20 characters: a leading letter followed by letters, digits or
        /// underscores; spaces and hyphens fail.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsBoardIdValid(string bid)
        {
            if (bid.Length < 3 || bid.Length > 20)
            {
                return false;
            }

            if (!Regex.IsMatch(bid, @"^[a-zA-Z][a-zA-Z0-9_]+$", RegexOptions.IgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same character rules and 3 to 20 length as IsBoardIdValid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsUserNameValid(string name)
        {
            if (name.Length < 3 || name.Length > 20)
            {
                return false;
            }

            if (!Regex.IsMatch(name, @"^[a-zA-Z][a-zA-Z0-9_]*$"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts 1 to 20 letters, digits or underscores in any order, so a code may start with a
        /// digit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOtpValid(string name)
        {
            if (name.Length < 1 || name.Length > 20)
            {
                return false;
            }

            if (!Regex.IsMatch(name, @"^[a-zA-Z0-9_]*$"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks up this app's own package with flags 0 and returns the versionName from its
        /// manifest, which is text and not the numeric version code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetApplicationVersionName(Context context)
        {
            string versionName = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;

            return versionName;
        }

    }
}
