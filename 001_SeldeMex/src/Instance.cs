/*
 * Holds the running app's session state: the signed-in account's id, token, type, email and linked
 * mobile, plus settings cached from the TechData preferences and per-user storage paths. The
 * constructor restores the first stored account from the Xamarin.Auth account store. InitSession,
 * InitNonVerifiedSession, ReinitSession and ResetLinkedMobile write that store and mirror the
 * values in memory, while EndTheSession clears both and aborts in-flight web requests.
 * ResetDataStorageFolder derives the user's folder on external storage, fills the path properties
 * and may open the local database through DAL.InitLocalDB, which always receives the shared
 * DbLock.
 */
using System;
using System.Collections.Concurrent;
using Android.App;
using Android.Content;
using Xamarin.Auth;
using System.IO;
using Android.OS;
using System.Runtime.CompilerServices;
using Microsoft.WindowsAzure.MobileServices;
using SQLite;
using Android.Support.V4.App;
using System.Threading.Tasks;

namespace SeldeMex
{  
    /// <summary>
    /// Created with the MainApplication it serves. It owns the five ControlledWebRequest slots that
    /// EndTheSession aborts, and the account-store keys that every session method reads and writes.
    /// </summary>
    public class Instance
    {
        /// <summary>
        /// Used by UpdatePostProgress to forward progress, and by InitService, which casts it to
        /// Context to start services.
        /// </summary>
        public readonly MainApplication App;

        /// <summary>
        /// Guards only id and authToken; the other cached fields are read and written without it.
        /// </summary>
        private readonly object syncLock = new object();

        private string id = "";
        /// <summary>
        /// The getter fetches the value from Global.GetInstallationId inside the lock when the
        /// cache is null or empty, so concurrent first reads fetch it once and all return the same
        /// string. Setting an empty value makes the next read fetch it again.
        /// </summary>
        public string ID
        {
            get
            {
                string value;
                lock (syncLock)
                {
                    value = id;
                    if (string.IsNullOrEmpty(value))
                    {
                        id = Global.GetInstallationId();
                        value = id;
                    }
                }
                return value;
            }
            set
            {
                lock (syncLock)
                {
                    id = value;
                }
            }
        }

        private string authToken = "";
        /// <summary>
        /// Has no lazy load: the constructor and the session methods fill it, and EndTheSession
        /// clears it to empty.
        /// </summary>
        public string Token
        {
            get
            {
                string value;
                lock (syncLock)
                {
                    value = authToken;
                }
                return value;
            }
            set
            {
                lock (syncLock)
                {
                    authToken = value;                    
                }
            }
        }

        /// <summary>
        /// Three-state cache for the preference: 0 means not yet read, 1 means true, 2 means false.
        /// </summary>
        private int rateAppInitiatedState = 0;
        /// <summary>
        /// The getter reads the preference only on the first call. The setter persists only true;
        /// assigning false does nothing, so once true the flag stays true in memory and in the
        /// preference.
        /// </summary>
        public bool IsRateAppInitiatedOnThisDevice
        {
            get
            {
                if (rateAppInitiatedState == 0)
                {
                    if (Global.GetBoolPreference(Constants.TechData, Constants.AppRateInitiated, false))
                    {
                        rateAppInitiatedState = 1;
                    }
                    else
                    {
                        rateAppInitiatedState = 2;
                    }
                }

                return rateAppInitiatedState == 1 ? true : false;
            }
            set
            {
                if (value == true)
                {
                    Global.SetBoolPreference(Constants.TechData, Constants.AppRateInitiated, true);
                    rateAppInitiatedState = 1;
                }
            }
        }

        private string feedbackIds = string.Empty;
        /// <summary>
        /// While the cache is empty the getter re-reads the preference, and if that is empty too it
        /// falls back to a fixed literal. Setting an empty value therefore stores empty, but the
        /// next read returns the literal fallback.
        /// </summary>
        public string FeedbackIDs
        {
            get
            {
                if (string.IsNullOrEmpty(feedbackIds))
                {
                    feedbackIds = Global.GetStringPreference(Constants.TechData, Constants.FeedbackIDs, string.Empty);

                    if (string.IsNullOrEmpty(feedbackIds))
                    {
                        feedbackIds = "\">,'";
                    }
                }
                
                return feedbackIds;
            }
            set
            {
                Global.SetStringPreference(Constants.TechData, Constants.FeedbackIDs, value);
                feedbackIds = value;
            }
        }

        /// <summary>
        /// A separate loaded flag lets an empty stored value be cached, so the preference is read
        /// at most once, unlike FeedbackIDs, which keeps re-reading while its value is empty. The
        /// setter writes through and marks the value as loaded.
        /// </summary>
        private bool isExcludedServiceIdsLoaded = false;
        private string excludedServiceIds;
        public string ExcludedServiceIDs
        {
            get
            {
                if (isExcludedServiceIdsLoaded == false)
                {
                    excludedServiceIds = Global.GetStringPreference(Constants.TechData, Constants.ExcludedGroupIDs, string.Empty);
                    isExcludedServiceIdsLoaded = true;
                }

                return excludedServiceIds;
            }
            set
            {
                Global.SetStringPreference(Constants.TechData, Constants.ExcludedGroupIDs, value);
                excludedServiceIds = value;
                isExcludedServiceIdsLoaded = true;
            }
        }

        /// <summary>
        /// Same load-once, write-through pattern as ExcludedServiceIDs, with an empty string as the
        /// default.
        /// </summary>
        private bool isUpdateRequiredMessageLoaded = false;
        private string updateRequiredMessage = string.Empty;
        public string UpdateRequiredMessage
        {
            get
            {
                if (isUpdateRequiredMessageLoaded == false)
                {
                    updateRequiredMessage = Global.GetStringPreference(Constants.TechData, Constants.UpdateRequiredMessage, string.Empty);
                    isUpdateRequiredMessageLoaded = true;
                }

                return updateRequiredMessage;
            }
            set
            {
                Global.SetStringPreference(Constants.TechData, Constants.UpdateRequiredMessage, value);
                updateRequiredMessage = value;
                isUpdateRequiredMessageLoaded = true;
            }
        }

        private string appServiceRootUrl;
        /// <summary>
        /// The getter reloads from the preference, with a literal default, whenever the cache is
        /// null or empty. It returns the value trimmed, while the setter stores it untrimmed, so
        /// surrounding whitespace survives in the preference and is dropped only on read.
        /// </summary>
        public string AppServiceRootUrl
        {
            get
            {
                if (string.IsNullOrEmpty(appServiceRootUrl))
                {
                    appServiceRootUrl = Global.GetStringPreference(Constants.TechData, Constants.AppServiceRootUrl, "\">,'");
                }

                return appServiceRootUrl.Trim();
            }
            set
            {
                Global.SetStringPreference(Constants.TechData, Constants.AppServiceRootUrl, value);
                appServiceRootUrl = value;
            }
        }

        /// <summary>
        /// Filled by ResetDataStorageFolder from the preference, or chosen there and persisted when
        /// the preference is empty.
        /// </summary>
        public string Feedback3rdBtn;

        private string loggedInUserId;
        public string LoggedInUserId
        {
            get => loggedInUserId;
            set => loggedInUserId = value;
        }

        private string loggedInUserEmail;
        public string LoggedInUserEmail
        {
            get => loggedInUserEmail;
            set => loggedInUserEmail = value;
        }

        private int loggedInUserType;
        public int LoggedInUserType
        {
            get => loggedInUserType;
            set => loggedInUserType = value;
        }

        private string linkedMobile;
        public string LinkedMobile
        {
            get => linkedMobile;
            set => linkedMobile = value;
        }

        private string otpMobile;
        public string OtpMobile
        {
            get => otpMobile;
            set => otpMobile = value;
        }

        /// <summary>
        /// Each SP path property is read-only from outside and stays null until
        /// ResetDataStorageFolder reaches the point that assigns it.
        /// </summary>
        private string boardProfileImagesPath;
        public string SPBoardProfileImagesPath
        {
            get => boardProfileImagesPath;
        }

        private string boardProfileTnImagesPath;
        public string SPBoardProfileTnImagesPath
        {
            get => boardProfileTnImagesPath;
        }

        private string boardPostImagesPath;
        public string SPBoardPostImagesPath
        {
            get => boardPostImagesPath;
        }

        private string boardPostImagesThumbnailsPath;
        public string SPBoardPostImagesThumbnailsPath
        {
            get => boardPostImagesThumbnailsPath;
        }

        private string searchedProfileImagesPath;
        public string SPSearchedProfileImagesPath
        {
            get => searchedProfileImagesPath;
        }

        private string galleryImagesPath;
        public string SPGalleryImagesPath
        {
            get => galleryImagesPath;
        }

        private string tempStoragePath;
        public string SPTempStoragePath
        {
            get => tempStoragePath;
        }

        public string BeingUploadedPostId;
        public int BeingUploadedState;
        public string BeingDownloadedPostId;
        public int BeingDownloadedState;
        /// <summary>
        /// Each of the five request wrappers is created on first read and then kept. EndTheSession
        /// reads WebReq from all five to abort whatever is running.
        /// </summary>
        private ControlledWebRequest webRequestAppService;
        public ControlledWebRequest WebRequestAppService
        {
            get
            {
                if (webRequestAppService == null)
                {
                    webRequestAppService = new ControlledWebRequest();
                }

                return webRequestAppService;
            }
        }
        private ControlledWebRequest webRequestPostService;
        public ControlledWebRequest WebRequestPostService
        {
            get
            {
                if (webRequestPostService == null)
                {
                    webRequestPostService = new ControlledWebRequest();
                }

                return webRequestPostService;
            }
        }
        private ControlledWebRequest webRequestSyncService;
        public ControlledWebRequest WebRequestSyncService
        {
            get
            {
                if (webRequestSyncService == null)
                {
                    webRequestSyncService = new ControlledWebRequest();
                }

                return webRequestSyncService;
            }
        }
        private ControlledWebRequest webRequestUI;
        public ControlledWebRequest WebRequestUI
        {
            get
            {
                if (webRequestUI == null)
                {
                    webRequestUI = new ControlledWebRequest();
                }

                return webRequestUI;
            }
        }
        private ControlledWebRequest webRequestFileSync;
        public ControlledWebRequest WebRequestFileSync
        {
            get
            {
                if (webRequestFileSync == null)
                {
                    webRequestFileSync = new ControlledWebRequest();
                }

                return webRequestFileSync;
            }
        }

        /// <summary>
        /// The backing field isStartupTasksCompleted is declared further down and starts false.
        /// </summary>
        public bool IsStartupTasksCompleted
        {
            get => isStartupTasksCompleted;
            set => isStartupTasksCompleted = value;
        }

        /// <summary>
        /// Created in the constructor. It is the same object passed to every DAL.InitLocalDB call
        /// here, so database setup for different users shares one lock.
        /// </summary>
        public object DbLock;
        private System.Type typeSyncService;
        public System.Type TypeSyncService
        {
            get => typeSyncService;
            set => typeSyncService = value;
        }

        public bool IsNewPostNotificationExist = true;
        public string AccountVerificationCode;
        private System.Type typeAppService;
        public System.Type TypeAppService
        {
            get => typeAppService;
            set => typeAppService = value;
        }
        private System.Type typeFileSyncService;
        public System.Type TypeFileSyncService
        {
            get => typeFileSyncService;
            set => typeFileSyncService = value;
        }

        public string LastOpenedBoardId;
        public int LastOpenedBoardPostCount;

        // Broadcast actions of the sync service
        public readonly string BROADCAST_SYNCRONIZATION_SERVICE_STOPPED = "BROADCAST_SYNCRONIZATION_SERVICE_STOPPED";
        public readonly string BROADCAST_REFRESH_POSTS = "BROADCAST_REFRESH_POSTS";
        public readonly string BROADCAST_REFRESH_BOARDS = "BROADCAST_REFRESH_BOARDS";
        public readonly string BROADCAST_REFRESH_PROFILEPIC = "BROADCAST_REFRESH_PROFILEPIC";
        public readonly string BROADCAST_BOARD_NAME_CHANGED = "BROADCAST_BOARD_NAME_CHANGED";
        public readonly string BROADCAST_BOARD_TYPE_CHANGED = "BROADCAST_BOARD_TYPE_CHANGED";
        public readonly string BROADCAST_FOLLOW_BOARD_COMPLETED = "BROADCAST_FOLLOW_BOARD_COMPLETED";
        public readonly string TEXT_POST_RECEIVED = "TEXT_POST_RECEIVED";

        /// <summary>
        /// Root of the blob storage that holds post items and board pictures; the setting
        /// GB_STORAGE_ROOT points it elsewhere.
        /// </summary>
        public readonly string AzureBaseUri = System.Environment.GetEnvironmentVariable("GB_STORAGE_ROOT") ?? Global.EPOpenStorage;

        private bool isStartupTasksCompleted = false;
        public bool IsSyncCallInProgress = false;

        /// <summary>
        /// The constructor first empties the session values, then copies username, token, type,
        /// email and mobile from the first account stored for Global.ApplicationId; the break
        /// ignores any further accounts. Any exception in the loop is caught, so values copied
        /// before the failing step remain and the rest stay empty.
        /// </summary>
        public Instance(MainApplication app)     
        {
            this.App = app;

            #region Last Used Account Details
            this.LoggedInUserId = string.Empty;
            authToken = string.Empty;
            LoggedInUserType = 0;
            LoggedInUserEmail = string.Empty;
            LinkedMobile = string.Empty;
            // DbLock must exist before any DAL.InitLocalDB call, which happens in
            // ResetDataStorageFolder and InitSession.
            DbLock = new object();
            try
            {
                foreach (Xamarin.Auth.Account a in AccountStore.Create(Android.App.Application.Context).FindAccountsForService(Global.ApplicationId))
                {
                    this.LoggedInUserId = a.Username;
                    // The token goes through the Token setter and its lock, whereas the defaults
                    // above set authToken directly.
                    Token = a.Properties["ê¿ç³§ï±¯ó¨£ó§´¹ó ¿¦þ"];
                    // The type is stored as text by the session methods, so it is parsed back to
                    // an int here.
                    LoggedInUserType = int.Parse(a.Properties["ê¦ç³¯ï½ê¿¥ó §ó§®³ó ³Ýòá¨¢ðºî³ù"]);
                    LoggedInUserEmail = a.Properties["ê¿ç³±ï­ó¨£ó§·ó § ó Ó"];
                    LinkedMobile = a.Properties["ê«ç³¢ó©ó§¥ó§·ó ¿¥ó Ó"];

                    break;
                }
            }
            catch (Exception ex)
            { }
            #endregion
        }

        /// <summary>
        /// Forwards straight to the application, which handles the progress display; the method is
        /// virtual, so subclasses may replace it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void UpdatePostProgress(string postId, string boardId, int percentageCompleted)
        {
            App.UpdatePostProgress(postId, boardId, percentageCompleted);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ResetDataStorageFolder(string userId = null)
        {
            #region Reset user data folder
            if (string.IsNullOrEmpty(userId))
            {
                userId = LoggedInUserId;
            }
            if (string.IsNullOrEmpty(userId))
            {
                userId = Constants.TechData;
            }
            userId = userId.Replace("@", "");
            // Chosen once per install. When the preference is empty, one of two literals is picked
            // depending on whether the app's external-storage folder already exists, and the
            // choice is persisted so later calls reuse it.
            Feedback3rdBtn = Global.GetStringPreference(Constants.TechData, Constants.Feedback3rdBtn, "");
            if (string.IsNullOrEmpty(Feedback3rdBtn))
            {
                var StorageDir = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Global.ApplicationId);
                if (Directory.Exists(StorageDir))
                {
                    Feedback3rdBtn = "+$\"\"f!\".--0-k";
                }
                else
                {
                    Feedback3rdBtn = "+!\"k";
                }
                Global.SetStringPreference(Constants.TechData, Constants.Feedback3rdBtn, Feedback3rdBtn);
            }

            #region store folder details
            try
            {
                // The per-user folder sits under external storage root plus application id. It is
                // marked hidden from the gallery only when it is first created.
                string firstWritableDir = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Global.ApplicationId);


                if (!string.IsNullOrEmpty(firstWritableDir))
                {
                    var path = System.IO.Path.Combine(firstWritableDir, userId);

                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);

                        FileSystem.PreventFolderFromAppearingInGallery(path);
                    }

                    // Every path below except the gallery path lives inside the per-user folder.
                    // The gallery path sits directly under the app folder, so all users share it.
                    boardProfileImagesPath = System.IO.Path.Combine(path, "'$+(3#Ô<.3Ü :8$<");
                    boardProfileTnImagesPath = System.IO.Path.Combine(path, "'$+(3#Ô<.3Ü :8$<Ô=60.8,Ýú0*8#3Ý&!0-");
                    boardPostImagesPath = System.IO.Path.Combine(path, "%</<Ô<.3Ü :8$<");
                    boardPostImagesThumbnailsPath = System.IO.Path.Combine(path, "%</<Ô<.3Ü :8$<Ô=60.8,Ýú0*8#3Ý&!0-");
                    searchedProfileImagesPath = System.IO.Path.Combine(path, "?-::3!Ô<.3Ü :8$<");

                    galleryImagesPath = System.IO.Path.Combine(firstWritableDir, "%861Ô<.3Ü :8$<");

                    tempStoragePath = System.IO.Path.Combine(path, "2**Ô9-#Ü 0.0*Ô.3");

                    // The database is opened here only when a user id is in memory and that user's
                    // database-name preference differs from a fixed literal. When InitSession
                    // calls this method, LoggedInUserId still holds the previous in-memory value,
                    // and InitSession opens the database itself right after.
                    if (!string.IsNullOrEmpty(LoggedInUserId) && 
                        Global.GetStringPreference(Constants.TechData, Constants.DatabaseName + userId, string.Empty) != "ô+90ô),%&0#&36")
                    {
                        DAL.InitLocalDB(userId, DbLock);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            { }
            #endregion

            // Reached when the combined path is empty or any step above throws. Path properties
            // assigned before the failure keep their new values, while the session and stored
            // account are cleared.
            EndTheSession();

            return false;
            #endregion
        }

        /// <summary>
        /// Same effect as assigning Token; it leaves the account store unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitToken(string token)
        {
            this.Token = token;
        }

        /// <summary>
        /// Order matters here: clear the account store, save the new account, record the last user
        /// and group, set the token, prepare folders, open the database, and only then set the
        /// in-memory identity. The userId argument is saved only in the store, while LoggedInUserId
        /// becomes reloginUserId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitSession(string userId, 
            string token, string reloginUserId, string password, string email, int groupId, string mobile)
        {
            #region remove old account(s) in logged in account store
            RemoveAllAccountDetails();
            #endregion

            #region save logged in account details in logged in account store
            // A null mobile is turned into an empty string before being stored and kept in memory.
            if (string.IsNullOrEmpty(mobile))
            {
                mobile = string.Empty;
            }
            // The account's username is reloginUserId, which the constructor later reads back as
            // LoggedInUserId.
            Xamarin.Auth.Account account = new Account(reloginUserId);    // holding logged in user name/ email id
            account.Properties.Add("ï±¯ç¨¦ñ¹êñ¨¤ó¯õ¨¦õá", userId);               // holding User Id
            account.Properties.Add("ê¿ç³§ï±¯ó¨£ó§´¹ó ¿¦þ", token);
            account.Properties.Add("ê¦ç±µó¨¤ó¦ðº«ñÃô", password);
            // The new session's token decides the type: an empty token gives type 1, otherwise
            // type 2.
            if (string.IsNullOrEmpty(token))
            {
                LoggedInUserType = 1;
            }
            else
            {
                LoggedInUserType = 2;
            }
            account.Properties.Add("ê¦ç³¯ï½ê¿¥ó §ó§®³ó ³Ýòá¨¢ðºî³ù", LoggedInUserType.ToString());          // holding logged in user type
            account.Properties.Add("ê¿ç³±ï­ó¨£ó§·ó § ó Ó", email);               // holding email id
            account.Properties.Add("ê«ç³¢ó©ó§¥ó§·ó ¿¥ó Ó", mobile);               // holding linked mobile number
            Xamarin.Auth.AccountStore.Create(Android.App.Application.Context).Save(account, Global.ApplicationId);
            #endregion

            #region store Last Used details
            Global.SetLastLoggedinUserId(reloginUserId);
            Global.SetLastLoggedinGroupId(groupId);
            #endregion

            this.Token = token;

            string realUserId = reloginUserId.Replace("@", "");
            this.ResetDataStorageFolder(realUserId);

            #region Init Database
            // Opened unconditionally, even if ResetDataStorageFolder returned false after ending
            // the session.
            DAL.InitLocalDB(realUserId, DbLock);
            #endregion

            #region set data in memory
            LoggedInUserId = reloginUserId;
            LoggedInUserEmail = email;
            LinkedMobile = mobile;
            #endregion
        }

        /// <summary>
        /// Replaces every stored account with one holding an empty user id and token, the password,
        /// and type 3; no email or mobile is stored. Folders and database are not touched. In
        /// memory only LoggedInUserId and the type change, so Token, email and mobile keep their
        /// previous values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitNonVerifiedSession(string reloginUserId, string password)
        {
            RemoveAllAccountDetails();

            #region save logged in account details in logged in account store
            Xamarin.Auth.Account account = new Account(reloginUserId);    // holding logged in user name/ email id
            account.Properties.Add("ï±¯ç¨¦ñ¹êñ¨¤ó¯õ¨¦õá", string.Empty);       // holding User Id
            account.Properties.Add("ê¿ç³§ï±¯ó¨£ó§´¹ó ¿¦þ", string.Empty);
            account.Properties.Add("ê¦ç±µó¨¤ó¦ðº«ñÃô", password);
            LoggedInUserType = 3;
            account.Properties.Add("ê¦ç³¯ï½ê¿¥ó §ó§®³ó ³Ýòá¨¢ðºî³ù", LoggedInUserType.ToString());          // holding logged in user type

            Xamarin.Auth.AccountStore.Create(Android.App.Application.Context).Save(account, Global.ApplicationId);
            #endregion

            #region set data in memory
            LoggedInUserId = reloginUserId;
            #endregion
        }

        /// <summary>
        /// Updates only the stored account whose username equals LoggedInUserId, saving it back
        /// under the same service. If none matches, only the in-memory value changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetLinkedMobile(string mobile)
        {
            bool startRegisteringNewUser = false;
            foreach (Xamarin.Auth.Account a in AccountStore.Create(Android.App.Application.Context).FindAccountsForService(Global.ApplicationId))
            {
                if (a.Username == LoggedInUserId)
                {
                    startRegisteringNewUser = true;
                    a.Properties["ê«ç³¢ó©ó§¥ó§·ó ¿¥ó Ó"] = mobile;
                    AccountStore.Create(Android.App.Application.Context).Save(a, Global.ApplicationId);

                    break;
                }
            }

            //set data in memory
            LinkedMobile = mobile;
        }

        /// <summary>
        /// Replaces the stored user id and token on the account matching LoggedInUserId. In memory
        /// only Token is updated, and LoggedInUserType is not recomputed from the new token.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReinitSession(string userId, string token)
        {
            bool startRegisteringNewUser = false;
            foreach (Xamarin.Auth.Account a in AccountStore.Create(Android.App.Application.Context).FindAccountsForService(Global.ApplicationId))
            {
                if (a.Username == LoggedInUserId)
                {
                    startRegisteringNewUser = true;
                    a.Properties["ï±¯ç¨¦ñ¹êñ¨¤ó¯õ¨¦õá"] = userId;
                    a.Properties["ê¿ç³§ï±¯ó¨£ó§´¹ó ¿¦þ"] = token;
                    AccountStore.Create(Android.App.Application.Context).Save(a, Global.ApplicationId);

                    break;
                }
            }
            //set data in memory
            Token = token;
        }

        /// <summary>
        /// The sync alarm is cancelled first, while LoggedInUserId still holds the id of the
        /// session being ended. Store and memory are cleared next, and the requests are aborted on
        /// a background task. Notifications are removed without waiting for that task.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EndTheSession()
        {
            Global.CancelSyncUpdateAlarm(LoggedInUserId, this);

            RemoveAllAccountDetails();

            LoggedInUserId = string.Empty;
            LoggedInUserType = 0;
            LoggedInUserEmail = string.Empty;
            LinkedMobile = string.Empty;
            Token = string.Empty;

            // Each abort has its own try so that one failure does not skip the rest. Reading a
            // request property creates its wrapper if it did not exist yet; in that case WebReq is
            // null and nothing is aborted for it.
            Task.Run(() =>
            {
                if (WebRequestAppService.WebReq != null)
                {
                    try
                    {
                        WebRequestAppService.WebReq.Abort();
                    }
                    catch (Exception ex)
                    { }
                }
                if (WebRequestPostService.WebReq != null)
                {
                    try
                    {
                        WebRequestPostService.WebReq.Abort();
                    }
                    catch (Exception ex)
                    { }
                }
                if (WebRequestFileSync.WebReq != null)
                {
                    try
                    {
                        WebRequestFileSync.WebReq.Abort();
                    }
                    catch (Exception ex)
                    { }
                }
                if (WebRequestSyncService.WebReq != null)
                {
                    try
                    {
                        WebRequestSyncService.WebReq.Abort();
                    }
                    catch (Exception ex)
                    { }
                }
                if (WebRequestUI.WebReq != null)
                {
                    try
                    {
                        WebRequestUI.WebReq.Abort();
                    }
                    catch (Exception ex)
                    { }
                }
            });            
            Global.RemoveAllNotifications();
        }

        /// <summary>
        /// The current LoggedInUserId goes into two extras before the service is started through
        /// the application context, so an empty id is passed when no one is signed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitService(Intent intent)
        {
            intent.PutExtra("/2ô", LoggedInUserId);
            intent.PutExtra(StringTable.Get(652), LoggedInUserId);
            ((Context)App).StartService(intent);
        }

        /// <summary>
        /// Deletes every account stored under Global.ApplicationId. InitSession and
        /// InitNonVerifiedSession call this first, so at most the one account they save remains,
        /// and EndTheSession calls it to leave no stored account.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAllAccountDetails()
        {
            Xamarin.Auth.AccountStore store = Xamarin.Auth.AccountStore.Create(Android.App.Application.Context);
            foreach (Xamarin.Auth.Account a in store.FindAccountsForService(Global.ApplicationId))
            {
                store.Delete(a, Global.ApplicationId);
            }
        }        
    }
}
