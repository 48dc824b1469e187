/*
 * Keeps the logged-in user's local database in step with the server from a background intent
 * service. OnHandleIntent checks that the intent is for the current user. With no service command
 * it runs a full pass: push registration, board and board-profile sync, pulling server updates,
 * downloading profile pictures and then draining the local retry queues. With a command it runs
 * one targeted action, such as following a board or posting a rating. Pending work sits in queue
 * tables keyed by board or post id, and most helpers delete a row on a final server answer or keep
 * it for a later pass until about 25 retries. Server updates are ';'-separated keys that
 * SyncUpdates queues in SyncUpdate and ProcessUpdate applies by type letter, while the instance
 * fields carry the user, the DAL and the refresh flags between these methods.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using System.IO;
using Windows.Data.Json;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Net;
using QuasaTo.LocalDb;
using Microsoft.WindowsAzure.MobileServices;
namespace SeldeMex
{
    /// <summary>
    /// Registered as an Android service. Each start intent is handled by OnHandleIntent, and the
    /// fields below carry state between the helper methods of one run and between runs handled by
    /// the same service instance.
    /// </summary>
    [Service]
    public class SyncService : BaseIntentService
    {
        #region "members"

        /// <summary>
        /// Application-wide object, fetched again at the start of each intent. It supplies the
        /// logged-in user, the database lock, the storage paths, the shared web request object, the
        /// broadcast action names and InitService for chaining further intents.
        /// </summary>
        Instance coreInstance;
        /// <summary>
        /// Data access for the logged-in user's database. It is created lazily and rebuilt whenever
        /// the logged-in user differs from the userId cached below, so queries never run against
        /// another user's data.
        /// </summary>
        DAL dal = null;
        /// <summary>
        /// Counts posts that ProcessUpdate added during one SyncUpdates call. SyncUpdates resets it
        /// on entry and again after NotifyNewPosts, so a non-zero value means new posts arrived in
        /// the current call.
        /// </summary>
        int newPostsCount = 0;
        /// <summary>
        /// Besides scoping the DAL, this value prefixes the index token and the keys built for
        /// syncLatestPosts, and ProcessUpdate compares it with key fields to tell the user's own
        /// actions from other users' actions.
        /// </summary>
        string userId = "";            //UserId for which the service was called
        /// <summary>
        /// Set by SyncUpdates when the server listing holds keys beyond the last stored sync token.
        /// OnHandleIntent reads it right after CheckForUpdates to decide whether SyncBoards and
        /// SyncBoardProfiles must run again in this pass.
        /// </summary>
        bool boardsRefreshRequired = false;
        /// <summary>
        /// True once SyncBoards has run in the current default pass. It stops a second SyncBoards
        /// call, and it stops SyncUpdates from marking the boards sync state for the next pass.
        /// </summary>
        bool boardsSynced = false;
        /// <summary>
        /// User the current intent was started for. Long loops compare it with LoggedInUserId and
        /// stop early once they differ, so work queued for one user is not applied after another
        /// user logs in.
        /// </summary>
        string requestedUserId;
       
        #endregion

        #region Constructor

        /// <summary>
        /// Passes the worker name to the base service. Both flags are set again inside the default
        /// and reconnect branches, so the values here matter only before the first intent.
        /// </summary>
        public SyncService()
            : base("SynchronizationService")
        {
            boardsRefreshRequired = false;
            boardsSynced = false;
        }
	
        #endregion

        #region Service Handler

        /// <summary>
        /// Handles one start intent. A non-empty ServiceCommand picks a single command branch;
        /// otherwise the default pass runs. Each branch holds a wake lock and swallows exceptions,
        /// so a failing step skips the rest of its branch but still reaches ReleaseWakeLock. Each
        /// of the three exit points clears IsSyncCallInProgress and broadcasts the stopped action.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {
            base.OnHandleIntent(intent);

            MainApplication application = (MainApplication)Application;

            // Refreshed on each intent rather than cached, so a change of logged-in user between
            // intents is seen by the checks below.
            coreInstance = application.CoreINST;

            // The flag is raised before the start broadcast, so a listener reacting to the
            // broadcast already sees a sync in progress.
            coreInstance.IsSyncCallInProgress = true;

            BroadcastCompletion("IsSyncCallInProgress", 1, (int)System.Net.HttpStatusCode.OK, "");

            // Setting loggin detail for which the service was called

            requestedUserId = intent.GetStringExtra(Constants.Userkey);

            // An empty user extra is treated as a request for the current user, so such intents
            // always pass the user check below.
            if (string.IsNullOrEmpty(requestedUserId))                   // service called by GCM
            {
                requestedUserId = coreInstance.LoggedInUserId;
            }

            // Returning here happens before the DAL is touched, so a stale intent for a previous
            // user cannot open or write that user's database.
            if (requestedUserId != coreInstance.LoggedInUserId)            //service called for different  user
            {
                coreInstance.IsSyncCallInProgress = false;
                BroadcastCompletion(coreInstance.BROADCAST_SYNCRONIZATION_SERVICE_STOPPED, 1, (int)HttpStatusCode.OK, "");
                return;               //we will not process
            }

            // The DAL and userId follow the user logged in now; the check above ensures this
            // matches the requested user.
            if (dal == null || userId != coreInstance.LoggedInUserId)
            {
                // The DAL shares coreInstance.DbLock with other users of the database, so writes
                // from this service are serialized with theirs.
                dal = new DAL(coreInstance.LoggedInUserId, coreInstance.DbLock);
            }

            if (userId != coreInstance.LoggedInUserId)
            {
                userId = coreInstance.LoggedInUserId;
            }

            // An empty command selects the default full pass. Intents from the connectivity
            // receiver arrive this way, carrying only the action extra.
            if (string.IsNullOrEmpty(base.ServiceCommand))
            {

                // Might have started service by InternetChangeBroadcast Receiver

                if (Global.GetInternetConnectionType() == 0)
                {

                    // Enable receiver that detects internet connectivity.

                    if (intent.GetStringExtra("action") == "android.net.conn.CONNECTIVITY_CHANGE")
                    {
                        // With no connection, the connectivity receiver is enabled again when the
                        // intent came from a connectivity change, so a later change in the network
                        // state can start this service once more.
                        Android.Content.ComponentName receiver2 = new Android.Content.ComponentName(Android.App.Application.Context, Java.Lang.Class.FromType(typeof(InternetChangeBCReceiver)));
                        // DontKillApp is the standard Android option that enables the component
                        // without stopping the running process.
                        PackageManager.SetComponentEnabledSetting(receiver2, Android.Content.PM.ComponentEnabledState.Enabled, Android.Content.PM.ComponentEnableOption.DontKillApp);
                    }

                    // Without a connection the pass ends before the wake lock is taken, so no
                    // network calls are attempted.
                    coreInstance.IsSyncCallInProgress = false;
                    BroadcastCompletion(coreInstance.BROADCAST_SYNCRONIZATION_SERVICE_STOPPED, 1, (int)HttpStatusCode.OK, "");
                    return;
                }

                // Default service
                AcquireWakeLock();

                // Any exception ends the rest of the default pass silently. Queue rows that were
                // not reached stay in their tables and are retried by the next pass.
                try
                {
                    // Registration is repeated only while the pending flag is set;
                    // RegisterForPushNotifications clears the flag once the server answers 200.
                    if (Global.IsPushNotificationRegistrationPending())
                    {

                        RegisterForPushNotifications();

                    }

                    // Reset before SyncBoards may run, so the flag reflects only this pass when
                    // SyncUpdates and the check below read it.
                    boardsSynced = false;

                    // Default service call.

                    SyncState syncBoardsState = dal.GetItem<SyncState>(Global.SyncBoards);

                    // An ID of 0 is how this code treats a missing row throughout. Boards are
                    // fetched when no sync state exists yet or when an earlier SyncUpdates marked
                    // boards for sync.
                    if (syncBoardsState.ID == 0 || syncBoardsState.IsMarkedToSync == true)
                    {
                        SyncBoards();
                        boardsSynced = true;
                    }

                    // Board profiles are requested on each default pass, whether or not the board
                    // list was fetched just before.
                    SyncBoardProfiles();

                    // Cleared so that only the CheckForUpdates call below can request a second
                    // board refresh.
                    boardsRefreshRequired = false;

                    // The forced argument is true only when the intent's action extra is the
                    // connectivity-change action; in SyncUpdates it only enables the "please wait"
                    // broadcast. CheckForUpdates returns true in every case.
                    bool retVal2 = CheckForUpdates(intent.GetStringExtra("action") == Android.Net.ConnectivityManager.ConnectivityAction);

                    // A second board sync runs only when the listed updates asked for it and
                    // SyncBoards did not already run earlier in this pass.
                    if (boardsRefreshRequired == true && boardsSynced == false)
                    {
                        SyncBoards();
                        SyncBoardProfiles();
                    }

                    // An empty id makes DownloadProfilePictures walk the whole ProfilePicUpdate
                    // queue instead of a single board.
                    DownloadProfilePictures("");

                    // The queue drains from here on each read their own table. A call that does
                    // not reach a final answer leaves its row for the next pass, and retry limits
                    // are checked when the rows are read.
                    FollowPendingBoards();

                    UploadPendingBoardProfiles();

                    UploadPendingDisplayNames();

                    UploadPendingProfilePictures();

                    PostPendingRatings();        //post ratings
                }
                catch (System.Exception)
                {
                }

                // Reached after both normal completion and a swallowed exception, so the wake lock
                // is released in either case.
                ReleaseWakeLock();
            }
            else
            {
                // Command branch. The wake lock is taken before the command is examined, and an
                // unknown command does nothing but release it again.
                AcquireWakeLock();

                try
                {
                    // Reconnect rechecks for server updates without the queue drains of the
                    // default pass.
                    if (ServiceCommand == "reconnect")
                    {
                        // With no connection, only the receiver is enabled again so that a later
                        // connectivity change can restart the sync.
                        if (Global.GetInternetConnectionType() == 0)
                        {
                            // Enable internet check receiver

                            ComponentName receiver2 = new ComponentName(Android.App.Application.Context, Java.Lang.Class.FromType(typeof(InternetChangeBCReceiver)));
                            PackageManager.SetComponentEnabledSetting(receiver2, Android.Content.PM.ComponentEnabledState.Enabled, Android.Content.PM.ComponentEnableOption.DontKillApp);
                        }
                        else
                        {
                            // Cleared so that only the CheckForUpdates call below decides whether
                            // boards need refreshing.
                            boardsRefreshRequired = false;

                            bool retVal2 = CheckForUpdates(intent.GetStringExtra("action") == Android.Net.ConnectivityManager.ConnectivityAction);

                            // Here the board refresh depends only on boardsRefreshRequired;
                            // boardsSynced is not consulted in this branch.
                            if (boardsRefreshRequired == true)
                            {
                                SyncBoards();
                                
                                SyncBoardProfiles();
                            }

                        }
                    }
                    else if (ServiceCommand == "notification")
                    {
                        // This command registers the current notification token with no check of
                        // the pending flag.
                        RegisterForPushNotifications();
                    }
                    else if (ServiceCommand == "postBoardProfilePicture")
                    {

                        // This command stores a BoardProfileUpdateQueue row for the board and then
                        // uploads the board's profile through UploadBoardProfile.
                        string boardId = intent.GetStringExtra("boardId");

                        Board board1 = dal.GetItem<Board>(boardId);

                        // Boards without a local row are ignored, and then no queue row is
                        // written.
                        if (board1.ID != 0)
                        {

                            BoardProfileUpdateQueue updateQueue1 = new BoardProfileUpdateQueue();

                            updateQueue1.Key = boardId;
                            // The queue row is saved before the upload, so a failed upload stays
                            // queued for UploadPendingBoardProfiles in a later default pass.
                            dal.SaveItem<BoardProfileUpdateQueue>(updateQueue1);

                            UploadBoardProfile(board1);
                        }

                    }
                    else if (ServiceCommand == "postBoardDisplayName")
                    {

                        // No board existence check is made here; the queue row is written for any
                        // id in the intent.
                        string boardId = intent.GetStringExtra("boardId");

                        BoardLocalDnUpdateQueue updateQueue1 = new BoardLocalDnUpdateQueue();
                        updateQueue1.Key = boardId;
                        dal.SaveItem<BoardLocalDnUpdateQueue>(updateQueue1);

                        // The display name from the intent is sent now. A later retry from
                        // UploadPendingDisplayNames sends the Dn stored on the Board row instead.
                        UpdateLocalDisplayName(boardId, intent.GetStringExtra("displayName"));
                    }
                    else if (ServiceCommand == "updateDisk")
                    {

                        // Downloads one board's thumbnail. The ProfilePicUpdate row for that board
                        // is removed on OK or 404, as in the queue walk.
                        string boardId = intent.GetStringExtra("boardId");

                        DownloadProfilePictures(boardId);
                    }
                    else if (ServiceCommand == "updateProfilePicture")
                    {
                        string boardId = intent.GetStringExtra("boardId");

                        ProfilePictureUpdateQueue updateQueue1 = new ProfilePictureUpdateQueue();

                        updateQueue1.Key = boardId;
                        // As with the other upload commands, the row is written first, so
                        // UploadPendingProfilePictures retries it if this attempt fails.
                        dal.SaveItem<ProfilePictureUpdateQueue>(updateQueue1);

                        UploadProfilePicture(boardId);

                    }
                    // Clear posts 
                    else if (ServiceCommand == "deleteBoardPosts")
                    {

                        // Every post waiting in the upload queue is marked cancelled. The command
                        // uses no board id and so clears the queues for all boards.
                        IEnumerable<PostQueue> enum11 = dal.QueryRecords<PostQueue>("SELECT * FROM PostQueue");

                        foreach (PostQueue item in enum11)
                        {
                            Post post1 = dal.GetItem<Post>(item.Key);

                            if (post1.ID != 0)
                            {
                                post1.State = -1;                // Cancel the post
                                dal.SaveItem<Post>(post1);
                            }

                        }

                        // The queue table is emptied only after the loop has read and cancelled
                        // each of its posts.
                        dal.ExecuteScalerValue<int>("delete from PostQueue");


                        // Posts waiting in the download queue are cancelled in the same way, and
                        // that queue is then emptied.
                        IEnumerable<DownloadQueue> enum33 = dal.QueryRecords<DownloadQueue>("SELECT * FROM DownloadQueue");

                        foreach (DownloadQueue item in enum33)
                        {
                            Post post1 = dal.GetItem<Post>(item.Key);

                            if (post1.ID != 0)
                            {
                                post1.State = -1;                // Cancel the post
                                dal.SaveItem<Post>(post1);
                            }

                        }

                        dal.ExecuteScalerValue<int>("DELETE FROM DownloadQueue");
                    }


                    // Sync latest posts of a board

                    else if (ServiceCommand == "syncLatestPosts")
                    {

                        // For the example boardId "b1", latestPostIds "p1,p2" and userId "u", the
                        // keys built below are "u;p1;A;b1" and "u;p2;A;b1".
                        string boardId = intent.GetStringExtra("boardId");

                        // Expects a comma-separated list of post ids. An empty extra yields one
                        // empty id, which turns into an "A" key with an empty post id.
                        string[] latestPostIdArray = intent.GetStringExtra("latestPostIds").Split(',');

                        // Each key is stored in SyncUpdate first, so a key that ProcessUpdate
                        // cannot finish here is retried by the pending loop in SyncUpdates.
                        for (int i = 0; i < latestPostIdArray.Length; i++)
                        {
                            SyncUpdate item2 = new SyncUpdate();
                            // Builds a key in the server update format "user;id;type;board", with
                            // type A (new post). ProcessUpdate splits on ';', so ids must not
                            // contain ';' or ','.
                            item2.Key = userId + ";" + latestPostIdArray[i] + ";" + "A;" + boardId;
                            dal.SaveItem<SyncUpdate>(item2);

                        }

                        // Counts keys that ProcessUpdate settled with result 0 or 2; a non-zero
                        // count triggers one refresh broadcast for the board at the end.
                        int repairCounter = 0;

                        for (int i = 0; i < latestPostIdArray.Length; i++)
                        {
                            // Stops once the logged-in user changed, leaving the remaining keys in
                            // SyncUpdate.
                            if (requestedUserId != coreInstance.LoggedInUserId)      //service called for different  user
                            {
                                break;
                            }

                            // ProcessUpdate returns 0 when the key is settled, 1 when the post
                            // file could not be fetched, and 2 when it should be tried later.
                            int retVal = ProcessUpdate(userId + ";" + latestPostIdArray[i] + ";" + "A;" + boardId);

                            // Here results 0 and 2 both remove the stored key, so only keys that
                            // returned 1 stay in SyncUpdate for the pending loop in SyncUpdates.
                            if (retVal == 0 || retVal == 2)
                            {
                                repairCounter = repairCounter + 1;
                                dal.ExecuteScalerValue<int>("DELETE FROM SyncUpdate WHERE key = ?", userId + ";" + latestPostIdArray[i] + ";" + "A;" + boardId);
                            }
                        }

                        if (repairCounter > 0)
                        {
                            BroadcastCompletion(coreInstance.BROADCAST_REFRESH_POSTS, 1, (int)HttpStatusCode.OK, boardId);
                        }

                    }

                    // Sync Pending post updates

                    else if (base.ServiceCommand == "syncpost")
                    {
                        // For each board queued in SyncLatestPosts, this branch asks the server
                        // for the board's latest post ids and chains a syncLatestPosts intent that
                        // processes them.
                        IEnumerable<SyncLatestPosts> enum2 = dal.QueryRecords<SyncLatestPosts>("SELECT * FROM SyncLatestPosts");

                        foreach (SyncLatestPosts item in enum2)
                        {

                            if (requestedUserId != coreInstance.LoggedInUserId)      //service called for different  user
                            {
                                break;
                            }

                            ApiGetLatestPostIdsForBoard latestPostsApi = new ApiGetLatestPostIdsForBoard(coreInstance);
                            latestPostsApi.boardId = item.Key;
                            // The web request object, the DAL, the flag and the value 45 are the
                            // same Execute arguments used for every API call in this service.
                            latestPostsApi.Execute(coreInstance.WebRequestSyncService, dal, true, 45);

                            if (latestPostsApi.ResultCode == 200)
                            {
                                JsonArray array1 = latestPostsApi.Result.Get("ids").AsArray();

                                if (array1 != null)
                                {
                                    string ids = string.Empty;

                                    // The id list is joined in reverse array order. For
                                    // ["p1","p2","p3"] the loop yields "p3,p2,p1", and the first
                                    // id is added without a comma.
                                    for (int i = array1.Count - 1; i >= 0; i--)
                                    {

                                        if (string.IsNullOrEmpty(ids))
                                        {
                                            ids = ids + array1[i].AsString();
                                        }
                                        else
                                        {

                                            ids = ids + "," + array1[i].AsString();

                                        }
                                    }

                                    // The follow-up work runs as a separate intent for this
                                    // service type through coreInstance.InitService, after the
                                    // current intent has finished.
                                    Android.Content.Intent startServiceIntent = new Android.Content.Intent(Android.App.Application.Context, coreInstance.TypeSyncService);

                                    startServiceIntent.PutExtra("serviceCommand", "syncLatestPosts");
                                    startServiceIntent.PutExtra("boardId", item.Key);
                                    startServiceIntent.PutExtra("latestPostIds", ids);

                                    coreInstance.InitService(startServiceIntent);
                                }

                                // On 200 the board row is removed, even when the ids array was
                                // missing and no follow-up intent was started.
                                dal.Execute("DELETE FROM SyncLatestPosts WHERE key = ?", item.Key);
                            }
                            else
                            {
                                // A failed lookup raises RetryCount by one per run. A row read
                                // with 25 or more is deleted instead, so it is dropped on its 26th
                                // failure when it started at 0.
                                if (item.RetryCount >= 25)
                                {
                                    // Give up.
                                    dal.ExecuteScalerValue<int>("DELETE FROM SyncLatestPosts WHERE key = ?", item.Key);
                                }
                                else
                                {
                                    item.RetryCount = item.RetryCount + 1;

                                    dal.SaveItem<SyncLatestPosts>(item);
                                }
                            }
                        }
                    }

                    // Update board profile

                    else if (ServiceCommand == "sync")
                    {
                        string boardId = intent.GetStringExtra("boardId");

                        // Refreshes one board's stored details; the result code of
                        // SyncBoardDetails is not used by this command.
                        SyncBoardDetails(boardId);
                    }
                    else if (ServiceCommand == "follow")
                    {

                        string boardId = intent.GetStringExtra("boardId");
                        string boardDn = intent.GetStringExtra("displayName");

                        FollowBoardQueue updateQueue1 = new FollowBoardQueue();

                        updateQueue1.Key = boardId;
                        updateQueue1.DisplayName = boardDn;
                        // The display name is queued with the board id, so FollowPendingBoards can
                        // repeat the follow with the same name.
                        dal.SaveItem<FollowBoardQueue>(updateQueue1);

                        // FollowBoard deletes the queue row on each result code it handles; for
                        // any other code the row stays for FollowPendingBoards.
                        FollowBoard(boardId, boardDn);

                    }
                    else if (ServiceCommand == "postRating")
                    {
                        string boardId = intent.GetStringExtra("boardId");
                        string postId = intent.GetStringExtra("postId");
                        // A missing rate extra becomes 0 and is rejected by the range check, which
                        // accepts only 1 to 5.
                        int rate = intent.GetIntExtra("rate", 0);

                        if (rate > 0 && rate < 6)
                        {
                            // Save to database
                            PostRateUpdateQueue updateQueue1 = dal.GetItem<PostRateUpdateQueue>(postId);

                            updateQueue1.Key = postId;
                            updateQueue1.BoardId = boardId;
                            updateQueue1.Rate = rate;

                            dal.SaveItem<PostRateUpdateQueue>(updateQueue1);

                            // PostRating removes the queue row when the server gives a final
                            // answer; otherwise the row waits for PostPendingRatings.
                            this.PostRating(boardId, postId, rate);
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                ReleaseWakeLock();
            }

            // The shared web request is dropped at the end of each intent, so the next intent
            // starts with no request object left over.
            coreInstance.WebRequestSyncService.WebReq = null;
            coreInstance.IsSyncCallInProgress = false;
            // Sent after the in-progress flag is cleared, so listeners see the service idle when
            // they get the stop broadcast.
            BroadcastCompletion(coreInstance.BROADCAST_SYNCRONIZATION_SERVICE_STOPPED, 1, (int)HttpStatusCode.OK, "");
        }

        /// <summary>
        /// Sends the current notification token. Only a 200 answer clears the pending registration
        /// flag, so any other answer makes the next default pass try again.
        /// </summary>
        private void RegisterForPushNotifications()
        {
            ApiRegisterForPushNotification api = new ApiRegisterForPushNotification(coreInstance);
            api.token = Global.GetNotificationToken();
            // No DAL is passed to this call, unlike the other API calls in this service.
            api.Execute(coreInstance.WebRequestSyncService, null, true, 45);

            if (api.ResultCode == 200)
            {
                Global.SetRegisterForPushNotification(false);
            }
        }

        /// <summary>
        /// Retries each stored rating through PostRating. Rows read with a RetryCount of 25 or more
        /// are deleted without another attempt.
        /// </summary>
        private void PostPendingRatings()
        {
            // Select pending post rating submissions
            IEnumerable<PostRateUpdateQueue> enum11 = dal.QueryRecords<PostRateUpdateQueue>("SELECT * FROM PostRateUpdateQueue");

            foreach (PostRateUpdateQueue item in enum11)
            {
                if (item.RetryCount < 25)
                {
                    PostRating(item.BoardId, item.Key, item.Rate);
                }
                else
                {
                    // Give up.
                    dal.ExecuteScalerValue<int>("DELETE FROM PostRateUpdateQueue WHERE key = ?", item.Key);
                }
            }
        }

        /// <summary>
        /// Submits one rating and handles the server's answer. 200 stores the submission count, 274
        /// stores the server's rate, and 271 to 275 end the attempt. For these codes the queue row
        /// is deleted; any other code keeps it.
        /// </summary>
        private void PostRating(string boardId, string postId, int rate)
        {
            ApiRateThePost api1 = new ApiRateThePost(coreInstance);
            api1.boardId = boardId;
            api1.postId = postId;
            api1.rate = rate;

            api1.Execute(coreInstance.WebRequestSyncService, dal, true, 45);

            if (api1.ResultCode == 200)
            {

                // The server returns the number of submissions so far; a missing count skips the
                // post update but still deletes the queue row below.
                double? rateSubmitCount = api1.Result.Get("rateSubmitCount").AsNumber();

                if (rateSubmitCount.HasValue)
                {
                    int rateSubmitCount2 = (int)rateSubmitCount.Value;

                    bool rateCheckSubmissionCompleted = false;

                    Post post1 = dal.GetItem<Post>(api1.postId);

                    if (post1.ID != 0)
                    {
                        post1.RateSubmitCount = rateSubmitCount2;

                        // Three submissions close rating on the post. For example, a count of 3 on
                        // a post that still allows rating disables it and sends the completion
                        // broadcast, while a count of 2 is only stored.
                        if (post1.RateSubmitCount >= 3 && post1.IsRatingEnabled == true)
                        {
                            rateCheckSubmissionCompleted = true;
                            post1.IsRatingEnabled = false;
                        }
                    }

                    dal.SaveItem<Post>(post1);

                    // The completion broadcast is sent only when this call closed rating, not when
                    // it was already closed.
                    if (rateCheckSubmissionCompleted == true)
                    {
                        // Issue this so if displayed PostViewer can take immediate notice
                        Intent intent = new Intent("gbPostRatingCalCompleted");
                        intent.PutExtra("resultCode", 200);
                        intent.PutExtra("boardId", api1.boardId);
                        intent.PutExtra("postId", api1.postId);
                        intent.PutExtra("bCheckSubmissionCompleted", true);
                        BroadcastCompletion(intent, 1);
                    }
                }


                dal.ExecuteScalerValue<int>("DELETE FROM PostRateUpdateQueue WHERE key = ?", postId);
            }
            else if (api1.ResultCode == 274)
            {
                // For 274 the post keeps the server's rate, when one is given, and rating is
                // turned off on it.
                Post post2 = dal.GetItem<Post>(api1.postId);

                if (post2.ID != 0)
                {
                    double? rate2 = api1.Result.Get("rate").AsNumber();
                    if (rate2.HasValue)
                    {
                        post2.Rating = (int)rate2.Value;
                    }
                    post2.IsRatingEnabled = false;
                    dal.SaveItem<Post>(post2);

                    // Issue this so if displayed PostViewer can take immediate notice

                    Intent intent = new Intent("gbPostRatingCalCompleted");
                    intent.PutExtra("resultCode", 200);
                    intent.PutExtra("boardId", api1.boardId);
                    intent.PutExtra("postId", api1.postId);
                    intent.PutExtra("bCheckSubmissionCompleted", true);
                    // Unlike the 200 path, this broadcast also carries the stored rate so a
                    // listener can show it.
                    intent.PutExtra("rate", post2.Rating);
                    BroadcastCompletion(intent, 1);
                }
                dal.ExecuteScalerValue<int>("DELETE FROM PostRateUpdateQueue WHERE key = ?", postId);
            }
            else if (api1.ResultCode == 273 || api1.ResultCode == 272)                  // post not found, board not found
            {
                // The queue row is dropped because these codes are not retried.
                dal.ExecuteScalerValue<int>("DELETE FROM PostRateUpdateQueue WHERE key = ?", postId);

            }
            else if (api1.ResultCode == 271 || api1.ResultCode == 275)
            {
                // user does not rate the post.
                dal.ExecuteScalerValue<int>("DELETE FROM PostRateUpdateQueue WHERE key = ?", postId);
            }


        }

        /// <summary>
        /// Retries each queued follow. Past 25 retries the board's local data and its image
        /// folders, given by the four paths, are removed and the queue row is deleted.
        /// </summary>
        private void FollowPendingBoards()
        {
            // Select pending board Follow

            IEnumerable<FollowBoardQueue> enum9 = dal.QueryRecords<FollowBoardQueue>("SELECT * FROM FollowBoardQueue");

            foreach (FollowBoardQueue item in enum9)
            {
                if (item.RetryCount < 25)
                {
                    FollowBoard(item.Key, item.DisplayName);
                }
                else
                {
                    // Give up.

                    AppService.DeleteBoardFromLocalDb(dal, item.Key, coreInstance.SPBoardProfileImagesPath,
                                                coreInstance.SPBoardProfileTnImagesPath,
                                                coreInstance.SPBoardPostImagesPath,
                                                coreInstance.SPBoardPostImagesThumbnailsPath);

                    dal.ExecuteScalerValue<int>("DELETE FROM FollowBoardQueue WHERE key = ?", item.Key);
                }
            }
        }

        /// <summary>
        /// Follows one board and settles its queue row. 200 and 274 simply delete the row. 272 and
        /// 273 remove the local board, broadcast a user message and a board refresh, and delete the
        /// row. 271 and 275 delete the row; other codes keep it.
        /// </summary>
        private void FollowBoard(string id, string dn)
        {
             ApiFollowBoard api = new ApiFollowBoard(coreInstance);
             api.boardId = id;
             api.dn = dn;

             api.Execute(coreInstance.WebRequestSyncService, dal, true, 45);

             if (api.ResultCode == 200 || api.ResultCode == 274)
             {
                 // UI is not modified. 
                 dal.ExecuteScalerValue<int>("DELETE FROM FollowBoardQueue WHERE key = ?", id);
             }
             else if (api.ResultCode == 273)
             {
                 AppService.DeleteBoardFromLocalDb(dal, id, coreInstance.SPBoardProfileImagesPath,
                                            coreInstance.SPBoardProfileTnImagesPath,
                                            coreInstance.SPBoardPostImagesPath,
                                            coreInstance.SPBoardPostImagesThumbnailsPath);

                 dal.ExecuteScalerValue<int>("DELETE FROM FollowBoardQueue WHERE key = ?", id);

                 // The message text is sent in the displayName extra, and the board id lets a
                 // listener tie it to the board.
                 Intent intent = new Intent("gbFollowBoardCompleted");
                 intent.PutExtra("resultCode", api.ResultCode);
                 intent.PutExtra("boardId", api.boardId);
                 intent.PutExtra("displayName", "Unable to follow board " + api.dn + " !");

                 BroadcastCompletion(intent, 4);


                BroadcastCompletion("BROADCAST_REFRESH_BOARDS", 1, (int)HttpStatusCode.OK, id);
             }
             else if (api.ResultCode == 272)
             {
                 AppService.DeleteBoardFromLocalDb(dal, id, coreInstance.SPBoardProfileImagesPath,
                                             coreInstance.SPBoardProfileTnImagesPath,
                                             coreInstance.SPBoardPostImagesPath,
                                             coreInstance.SPBoardPostImagesThumbnailsPath);

                 dal.ExecuteScalerValue<int>("DELETE FROM FollowBoardQueue WHERE key = ?", id);

                 Intent intent = new Intent("gbFollowBoardCompleted");
                 intent.PutExtra("resultCode", api.ResultCode);
                 intent.PutExtra("boardId", api.boardId);
                 intent.PutExtra("displayName", "Board " + api.dn + " is not found!");

                 BroadcastCompletion(intent, 4);

                 BroadcastCompletion("BROADCAST_REFRESH_BOARDS", 1, (int)HttpStatusCode.OK, id);
             }
             else if (api.ResultCode == 271 || api.ResultCode == 275)
             {
                 // User service.

                 dal.ExecuteScalerValue<int>("DELETE FROM FollowBoardQueue WHERE key = ?", id);
             }

        }

        /// <summary>
        /// Runs SyncUpdates speculatively first. SyncUpdates returns false only when the server
        /// said "NoUpdates" during a speculative call. In that case, and if the user is unchanged,
        /// GetUpdatesUrl is called and SyncUpdates runs once more with isSpeculative false.
        /// </summary>
        private bool CheckForUpdates(bool forced = false)
        {

            if (!SyncUpdates(true, forced))                                                  // false if updates are not available on server
            {
                if (requestedUserId == coreInstance.LoggedInUserId)
                {
                    GetUpdatesUrl();

                    SyncUpdates(false, forced);                                 // Check for updates one more time.
                }


            }

            // The result does not depend on either SyncUpdates call.
            return true;
        }

        /// <summary>
        /// Retries each queued profile picture change through UploadProfilePicture. Rows read with
        /// 25 or more retries are deleted.
        /// </summary>
        private void UploadPendingProfilePictures()
        {
            IEnumerable<ProfilePictureUpdateQueue> enum2 = dal.QueryRecords<ProfilePictureUpdateQueue>("SELECT * FROM ProfilePictureUpdateQueue");

            foreach (ProfilePictureUpdateQueue item in enum2)
            {

                if (item.RetryCount < 25)
                {
                    UploadProfilePicture(item.Key);
                }
                else
                {
                    // give up.
                    dal.ExecuteScalerValue<int>("DELETE FROM ProfilePictureUpdateQueue WHERE key = ?", item.Key);
                }

            }
        }

        /// <summary>
        /// Sends one board's pending picture change. When the board's token equals the fixed string
        /// compared below, the remove-picture API is called. Otherwise the thumbnail and the
        /// original are uploaded to the returned URLs and the server is told the picture changed.
        /// Success clears the board's flag and stores the new token; failure adds one to the queue
        /// row's RetryCount.
        /// </summary>
        private void UploadProfilePicture(string boardId)
        {
            bool notCompleted = false;

            Board board1 = dal.GetItem<Board>(boardId);
            // Token captured before any call, so a picture change made while the upload runs can
            // be detected afterwards.
            string pictureUploadToken = board1.ThumbPicUpdateToken;

            string newTok = String.Empty;

            if (board1.IsPictureUpdated == true)
            {
                // A token equal to this fixed string makes the code call the remove-picture API
                // instead of uploading files.
                if (board1.ThumbPicUpdateToken == "$x<E81QL0Ku+/mW(z0=Y{Hba9.skP(q/UWgBFo021mR-lH}goJg80>e9#]7h%F%O/")
                {
                    // remove the profile picture   
                    ApiRemoveProfilePicture api2 = new ApiRemoveProfilePicture(coreInstance);
                    api2.boardId = boardId;
                    api2.Execute(coreInstance.WebRequestSyncService, dal, true, 45);

                    if (api2.ResultCode == 200)
                    {
                        newTok = api2.Result.Get("token").AsString();
                    }
                    else
                    {
                        notCompleted = true;
                    }
                }
                else
                {
                    ApiGetProfileImageUrl api1 = new ApiGetProfileImageUrl(coreInstance);
                    api1.boardId = boardId;
                    api1.Execute(coreInstance.WebRequestSyncService, dal, true, 45);

                    // The user is checked again after each network step, because the user can
                    // change while a call is running; a change counts as not completed.
                    if (requestedUserId == coreInstance.LoggedInUserId)
                    {
                        if (api1.ResultCode == 200)
                        {
                            string thumbUrl = api1.Result.Get("thumb").AsString();
                            string originalUrl = api1.Result.Get("original").AsString();

                            // Both URLs are needed; a missing one fails the attempt before
                            // anything is uploaded.
                            if (string.IsNullOrEmpty(thumbUrl) || string.IsNullOrEmpty(originalUrl))
                            {
                                notCompleted = true;
                            }
                            else
                            {
                                // Container name passed to both block uploads below.
                                string tempStorageContainer = "sytaromediastorage";

                                // The thumbnail upload reads the file named after the board id in
                                // the thumbnail folder.
                                if (!ApiBase.UploadBlockBlob(coreInstance.SPTempStoragePath,
                                                            tempStorageContainer,
                                                            thumbUrl,
                                                            Path.Combine(coreInstance.SPBoardProfileTnImagesPath, boardId),
                                                            null,
                                                            null, null,
                                                            coreInstance.WebRequestSyncService, true))
                                {
                                    notCompleted = true;
                                }
                                else
                                {
                                    if (requestedUserId == coreInstance.LoggedInUserId)
                                    {

                                        // The original upload reads the file named after the board
                                        // id plus "_original" in the profile images folder.
                                        if (!ApiBase.UploadBlockBlob(coreInstance.SPTempStoragePath,
                                                                tempStorageContainer,
                                                                originalUrl,
                                                                Path.Combine(coreInstance.SPBoardProfileImagesPath, boardId + "_original"),
                                                                null,
                                                                null, null,
                                                                coreInstance.WebRequestSyncService, true))
                                        {
                                            notCompleted = true;
                                        }
                                        else
                                        {

                                            if (requestedUserId == coreInstance.LoggedInUserId)
                                            {
                                                // Only after both uploads succeed is the server told
                                                // that the picture changed; it answers with the new
                                                // token stored below.
                                                ApiProfilePictureUpdated api4 = new ApiProfilePictureUpdated(coreInstance);
                                                api4.boardId = boardId;
                                                api4.Execute(coreInstance.WebRequestSyncService, dal, true, 45);

                                                if (api4.ResultCode == 200)
                                                {
                                                    newTok = api4.Result.Get("token").AsString();
                                                }
                                                else
                                                {
                                                    notCompleted = true;
                                                }
                                            }
                                            else
                                            {
                                                notCompleted = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        notCompleted = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            notCompleted = true;
                        }
                    }
                    else
                    {
                        notCompleted = true;         //sevice called for different user
                    }


                }

                if (notCompleted == false)
                {
                    // The board is read again because it may have changed during the uploads.
                    board1 = dal.GetItem<Board>(boardId);

                    // The flag is cleared only when the token still matches the one captured at
                    // the start. A newer change keeps its flag, while the queue row below is
                    // deleted in either case.
                    if (pictureUploadToken == board1.ThumbPicUpdateToken)
                    {
                        board1.IsPictureUpdated = false;
                        board1.ThumbPicUpdateToken = newTok;
                        dal.SaveItem<Board>(board1);
                    }

                    dal.ExecuteScalerValue<int>("DELETE FROM ProfilePictureUpdateQueue WHERE key = ?", boardId);
                }
                else
                {
                    // Failures are counted in SQL on the queue row, and
                    // UploadPendingProfilePictures drops the row once the count reaches 25.
                    dal.ExecuteScalerValue<int>("UPDATE ProfilePictureUpdateQueue SET RetryCount = RetryCount + 1 WHERE key = ?", boardId);
                }
            }
            else
            {
                // A board with no pending picture change just has its queue row removed.
                dal.ExecuteScalerValue<int>("DELETE FROM ProfilePictureUpdateQueue WHERE key = ?", boardId);
            }

        }

        private void UploadPendingDisplayNames()
        {
            // Iterates BoardLocalDnUpdateQueue and sends the stored display name for each board
            // that still exists locally.
            IEnumerable<BoardLocalDnUpdateQueue> enum2 = dal.QueryRecords<BoardLocalDnUpdateQueue>("SELECT * FROM BoardLocalDnUpdateQueue");

            foreach (BoardLocalDnUpdateQueue item in enum2)
            {

                // Rows read with 25 or more retries are deleted. Other rows are sent only when
                // their board still exists locally.
                if (item.RetryCount < 25)
                {

                    Board board1 = dal.GetItem<Board>(item.Key);

                    if (board1.ID != 0)
                    {
                        // The name sent is the board's stored Dn, not a value saved in the queue
                        // row.
                        UpdateLocalDisplayName(board1.Key, board1.Dn);
                    }

                }
                else
                {
                    // give up.
                    dal.ExecuteScalerValue<int>("DELETE FROM BoardLocalDnUpdateQueue WHERE key = ?", item.Key);
                }

            }
        }

        /// <summary>
        /// Sends one board's display name. 200, 271 to 273 and 275 remove the
        /// BoardLocalDnUpdateQueue row. Any other code leaves it in place.
        /// </summary>
        private void UpdateLocalDisplayName(string boardId, string dn)
        {
            ApiUpdateLocalDisplayName api = new ApiUpdateLocalDisplayName(coreInstance);
            api.boardId = boardId;
            api.dn = dn;

            api.Execute(coreInstance.WebRequestSyncService, dal, true, 45);

            if (api.ResultCode == 200)
            {
                dal.ExecuteScalerValue<int>("DELETE FROM BoardLocalDnUpdateQueue WHERE key = ?", boardId);
            }
            else if ((api.ResultCode >= 271 && api.ResultCode <= 273) || api.ResultCode == 275)
            {
                dal.ExecuteScalerValue<int>("DELETE FROM BoardLocalDnUpdateQueue WHERE key = ?", boardId);
            }
        }

        /// <summary>
        /// Sends a board's edited profile only while IsProfileUpdated is set. ProfileUpdatedAt is
        /// captured before the call. On 200 the board is read again, and its flag is cleared only
        /// if that value has not changed meanwhile. Codes 271 to 273 and 275 push RetryCount to 25,
        /// so the next UploadPendingBoardProfiles drops the row.
        /// </summary>
        private void UploadBoardProfile(Board board1)
        {
            if (board1.IsProfileUpdated == true)
            {
                string profileUpdatedAt = board1.ProfileUpdatedAt;

                ApiUpdateBoardProfile api = new ApiUpdateBoardProfile(coreInstance);
                api.boardId = board1.Key;
                api.profile = board1.Profile;
                api.dn = board1.Dn;

                api.Execute(coreInstance.WebRequestSyncService, dal, true, 45);

                if (api.ResultCode == 200)
                {
                    string newProfileUpdatedAt = api.Result.Get("profileUpdatedAt").AsString();
                    Board board2 = dal.GetItem<Board>(board1.Key);

                    // If the profile was edited again during the call, the method returns without
                    // clearing the flag or deleting the queue row, so the newer edit is sent on a
                    // later pass.
                    if (board2.ProfileUpdatedAt != profileUpdatedAt)
                    {
                        return;
                    }

                    board2.ProfileUpdatedAt = newProfileUpdatedAt;

                    // If this is not modified during the sync call.. Then only it is reset

                    board2.IsProfileUpdated = false;

                    // clear this if that message is persisted.
                    board2.ProfileUpdatedAt = string.Empty;

                    dal.SaveItem<Board>(board2);

                    // The queue row is deleted only after the board has been saved with the flag
                    // cleared.
                    dal.ExecuteScalerValue<int>("DELETE FROM BoardProfileUpdateQueue WHERE key = ?", board1.Key);

                }
                else if (api.ResultCode == 271 || api.ResultCode == 272 || api.ResultCode == 273 || api.ResultCode == 275)
                {
                    // Setting RetryCount to 25 makes the next UploadPendingBoardProfiles pass hit
                    // its give-up branch and delete the row, with no further upload.
                    dal.ExecuteScalerValue<int>("UPDATE BoardProfileUpdateQueue SET RetryCount = 25 WHERE key = ?", board1.Key);

                }
            }


        }

        /// <summary>
        /// Retries each queued profile upload. Rows read with 25 or more retries are deleted, and
        /// rows whose board is missing are skipped.
        /// </summary>
        private void UploadPendingBoardProfiles()
        {
            IEnumerable<BoardProfileUpdateQueue> enum2 = dal.QueryRecords<BoardProfileUpdateQueue>("SELECT * FROM BoardProfileUpdateQueue");

            foreach (BoardProfileUpdateQueue item in enum2)
            {

                if (item.RetryCount < 25)
                {

                    Board board1 = dal.GetItem<Board>(item.Key);

                    if (board1.ID != 0)
                    {
                        UploadBoardProfile(board1);
                    }

                }
                else
                {
                    // give up.
                    dal.ExecuteScalerValue<int>("DELETE FROM BoardProfileUpdateQueue WHERE key = ?", item.Key);
                }

            }
        }

        /// <summary>
        /// Fetches the user's boards. The API call is given the DAL, so storing the result is left
        /// to the API class. On 200 a refresh is broadcast and the boards sync state records the
        /// time and clears IsMarkedToSync. Other codes leave the state as it was, so the default
        /// pass fetches again.
        /// </summary>
        private bool SyncBoards()
        {
            // Get boards
            ApiGetMyBoards api = new ApiGetMyBoards(coreInstance);
            api.Execute(coreInstance.WebRequestSyncService, dal, true, 45);
            switch (api.ResultCode)
            {
                case 200:
                    {
                        BroadcastCompletion(coreInstance.BROADCAST_REFRESH_BOARDS, 1, api.ResultCode, "");

                        SyncState syncBoardsState = dal.GetItem<SyncState>(Global.SyncBoards);
                        if (syncBoardsState.ID == 0)
                        {
                            // A missing sync state row gets its key here, so the save below
                            // creates it.
                            syncBoardsState.Key = Global.SyncBoards;
                        }

                        // The time is stored in UTC, matching the other times this service stores.
                        syncBoardsState.LastSyncAt = DateTime.UtcNow;
                        syncBoardsState.IsMarkedToSync = false;
                        dal.SaveItem<SyncState>(syncBoardsState);
                        break;
                    }

            }
            return true;

        }

        /// <summary>
        /// Requests board profiles for the rows in BoardUpdateDetail, newest CreatedAt first, in
        /// batches of at most 25. For 60 rows the API is called for rows 1 to 25, then 26 to 50,
        /// then the remaining 10. Results are handled by the API class, which is given the DAL.
        /// </summary>
        private bool SyncBoardProfiles()
        {

            // Get profile

            List<BoardUpdateDetail> l2 = dal.QueryRecords<BoardUpdateDetail>("SELECT * FROM BoardUpdateDetail ORDER BY CreatedAt DESC");

            List<BoardUpdateDetail> subset = new List<BoardUpdateDetail>();

            int p = l2.Count;
            // The counter runs from 1 so that i % 25 is zero right after the 25th, 50th and later
            // rows are added.
            for (int i = 1; i <= p; i++)
            {
                subset.Add(l2[i - 1]);

                if (i % 25 == 0)
                {
                    // Execute api call

                    if (subset.Count > 0)
                    {
                        ApiGetMyBoardProfiles api = new ApiGetMyBoardProfiles(coreInstance);
                        api.boards = subset;

                        api.Execute(coreInstance.WebRequestSyncService, dal, true, 45);
                    }

                    // The batch is cleared after each call, so the final check below only sees the
                    // rows left after the last full batch.
                    subset.Clear();
                }
            }

            // Sends the remaining partial batch; with an empty table no API call is made.
            if (subset.Count > 0)
            {
                // Execute api call

                ApiGetMyBoardProfiles api = new ApiGetMyBoardProfiles(coreInstance);
                api.boards = subset;

                api.Execute(coreInstance.WebRequestSyncService, dal, true, 45);
            }




            return true;
        }

        /// <summary>
        /// Downloads profile thumbnails, either for every queued board (empty id) or for one board.
        /// OK deletes the ProfilePicUpdate row and broadcasts a picture refresh, and 404 just
        /// deletes the row. Other codes, such as Conflict when the board lacks its access type or
        /// picture suffix, keep the row.
        /// </summary>
        private bool DownloadProfilePictures(string id = "")
        {
            if (string.IsNullOrEmpty(id))
            {

                IEnumerable<ProfilePicUpdate> enum1 = dal.QueryRecords<ProfilePicUpdate>("SELECT * FROM ProfilePicUpdate");

                foreach (ProfilePicUpdate item in enum1)
                {
                    // The loop stops once the logged-in user changes; the remaining rows stay
                    // queued.
                    if (requestedUserId != coreInstance.LoggedInUserId)      //service called for different  user
                    {
                        break;
                    }

                    HttpStatusCode httpStatusCode = this.DownloadProfilePicture(item.Key);

                    if (httpStatusCode == System.Net.HttpStatusCode.OK)
                    {
                        dal.Execute("DELETE FROM ProfilePicUpdate WHERE key = ?", item.Key);

                        BroadcastCompletion(coreInstance.BROADCAST_REFRESH_PROFILEPIC, 1, (int)HttpStatusCode.OK, item.Key);
                    }
                    else if (httpStatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        dal.Execute("DELETE FROM ProfilePicUpdate WHERE key = ?", item.Key);
                    }


                }
            }
            else
            {
                // The single-board path applies the same result handling to one id, without the
                // user check.
                HttpStatusCode httpStatusCode = this.DownloadProfilePicture(id);

                if (httpStatusCode == System.Net.HttpStatusCode.OK)
                {
                    dal.Execute("DELETE FROM ProfilePicUpdate WHERE key = ?", id);

                    BroadcastCompletion(coreInstance.BROADCAST_REFRESH_PROFILEPIC, 1, (int)HttpStatusCode.OK, id);
                }
                else if (httpStatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    dal.Execute("DELETE FROM ProfilePicUpdate WHERE key = ?", id);
                }

            }


            return true;
        }

        // Gets updates available link

        private string GetUpdatesUrl()
        {
            // Asks the server for the updates listing URL and returns its "url" field, or an empty
            // string when the answer is not 200.
            string k = "";

            ApiGetUpdatesUrl api = new ApiGetUpdatesUrl(coreInstance);

            api.Execute(coreInstance.WebRequestSyncService, dal, true, 45);

            if (api.ResultCode != 200)
            {
                return "";
            }

            k = api.Result.Get("url").AsString();

            return k;
        }

        // Returns false if no updates are available on the server


        private bool SyncUpdates(bool isSpeculative, bool bForced)
        {

            // Pulls the list of update keys and applies them. It reads the SyncState row for
            // Global.SyncUpdates, getting a base index token first when none is stored, and lists
            // the keys that start with that token. Unseen keys are queued in SyncUpdate and
            // remembered in SynchronizedUpdates, then all queued keys go through ProcessUpdate. It
            // returns false only when a speculative check found "NoUpdates".
            bool retVal = false;

            // This becomes the return value. It turns false only for a speculative "NoUpdates"
            // answer, which makes CheckForUpdates try a second, non-speculative call.
            bool bBroadcastNewPostReceived = true;

            // Reset on entry so the new-post notification below counts only posts added by this
            // call.
            newPostsCount = 0;

            // Set only after a listing was parsed; it gates the visibility sweep over new posts at
            // the end.
            bool newMessageReceived = false;

            string queryString = string.Empty;

            SyncState syncState = dal.GetItem<SyncState>(Global.SyncUpdates);
            string updatesURL = syncState.Source;

            if (string.IsNullOrEmpty(updatesURL))
            {
                // With no stored source URL, one is fetched from the server; it is not written
                // back to the sync state here.
                updatesURL = this.GetUpdatesUrl();
            }

            // The extra parameters are appended with '&', so the stored or fetched URL must
            // already carry a query part.
            updatesURL = updatesURL + "&x-ms-meta=true";

            string syncToken = syncState.IndexToken;

            //reset the sync token
            if (string.IsNullOrEmpty(syncToken))
            {

                // With no stored index token, the server supplies a base token for the first
                // listing.
                ApiGetBaseIndex api = new ApiGetBaseIndex(coreInstance);

                api.Execute(coreInstance.WebRequestSyncService, dal, true, 45);

                if (api.ResultCode == 200)
                {
                    queryString = api.Result.Get("token").AsString();
                    if (!string.IsNullOrEmpty(queryString))
                    {
                        // The token is prefixed with the user id. For userId "u1" and token "T"
                        // both syncToken and queryString become "u1;T". Because they are then
                        // equal, the one-day rewind further down is skipped in this call.
                        syncToken = userId + ";" + queryString;
                        queryString = syncToken;
                        syncState.IndexToken = syncToken;
                        dal.SaveItem<SyncState>(syncState);
                    }
                }
            
            }


            
            // Without a token no listing is requested, but the pending loop below still processes
            // keys queued earlier.
            if (!string.IsNullOrEmpty(syncToken))
            {
                // The token is used as the listing prefix, so only keys starting with it are
                // returned, up to 5000 per call. For "u1;T" the URL gains
                // "&comp=list&prefix=u1;T&maxresults=5000".
                updatesURL = updatesURL + "&comp=list&prefix=" + syncToken + "&maxresults=5000";

                if (!string.IsNullOrEmpty(updatesURL))
                {
                    string 
                        updatesData = ApiBase.GetUpdates(updatesURL, coreInstance.WebRequestSyncService, true);

                    if (!string.IsNullOrEmpty(updatesData))
                    {
                        // A speculative "NoUpdates" only turns off the return value; a
                        // non-speculative "NoUpdates" leaves everything unchanged.
                        if (updatesData == "NoUpdates" && isSpeculative == true)
                        {
                            bBroadcastNewPostReceived = false;          //this is a periodic check
                        }
                        else if (updatesData != "NoUpdates")
                        {
                            // A parse or data error ends the listing step silently, and processing
                            // goes on with the pending loop; retVal may already be true at that
                            // point.
                            try
                            {
                                
                                // The answer is expected to be a JSON object whose "UpdateToken"
                                // array holds objects with a "Key" string.
                                JsonArray array1 = JsonValue.Parse(updatesData).Get("UpdateToken").AsArray();
                                int updateCount = array1.Count;

                                retVal = true;       
                                // A refresh is assumed when an earlier last key exists and is
                                // cleared when that key shows up in this listing. With last key
                                // "k5", the list ["k5","k6"] clears the flag, while ["k6","k7"]
                                // keeps it set.
                                if (!string.IsNullOrEmpty(syncState.LastSyncToken))
                                {
                                    boardsRefreshRequired = true;
                                }

                                for (int i = 0; i < updateCount; i++)
                                {
                                    string updateKey = array1[i].Get("Key").AsString();

                                    // The key already handled last time is skipped. When it is the
                                    // final key of the list, the continue also skips saving
                                    // LastSyncToken and IndexToken below.
                                    if (updateKey == syncState.LastSyncToken)
                                    {
                                        boardsRefreshRequired = false;
                                        continue;
                                        
                                    }
                                    
                                    // SynchronizedUpdates acts as a record of keys already seen,
                                    // so a key listed again in a later call is queued only once.
                                    SynchronizedUpdates syncUpdate = dal.GetItem<SynchronizedUpdates>(updateKey);

                                    if (syncUpdate.ID == 0)
                                    {
                                        // Queue updates . Will be dequeued by different 
                                        SyncUpdate syncItem = new SyncUpdate();
                                        syncItem.Key = updateKey;
                                        // The key is queued before it is marked as seen, and
                                        // ProcessUpdate picks it up in the pending loop below.
                                        dal.SaveItem<SyncUpdate>(syncItem);

                                        
                                        syncUpdate.Key = updateKey;
                                        dal.SaveItem<SynchronizedUpdates>(syncUpdate);
                                    }

                                    // Persist the last sync key
                                    if (i == updateCount - 1)
                                    {
                                        // The last listed key becomes LastSyncToken, which the
                                        // next call uses to detect whether the listing moved on.
                                        syncState.LastSyncToken = updateKey;


                                        // The index token is moved only when it was not fetched
                                        // fresh in this call.
                                        if (queryString != syncToken)
                                        {
                                            // Go back by one day prior to sync to report of any missed updates
                                            string[] tempArray = updateKey.Split(';');

                                            // Keys with fewer than three fields or a field 1
                                            // shorter than twelve characters keep the current
                                            // index token.
                                            if (tempArray.Length > 2 && tempArray[1].Length >= 12)
                                            {
                                                DateTime d;
                                                if (DateTime.TryParseExact(tempArray[1].Substring(0, 12), "yyyyMMddHHmm", null, System.Globalization.DateTimeStyles.None, out d))
                                                {
                                                    d = d.Subtract(TimeSpan.FromDays(1));
                                                    syncState.IndexToken = tempArray[0] + ";" + d.ToString("yyyyMMddHHmm");
                                                }
                                            }


                                            
                                        }

                                        // Besides saving the whole state, IndexToken is also
                                        // written to the SyncState row whose key is 'index_token'.
                                        dal.SaveItem<SyncState>(syncState);
                                        // Persist for next call
                                        dal.Execute("UPDATE SyncState SET IndexToken = ? WHERE key = 'index_token'", syncState.IndexToken);
                                    }
                                }

                                // If it is not for force call.

                                if (boardsRefreshRequired == true && boardsSynced == false)
                                {
                                    // Boards are marked for sync only when this pass did not
                                    // already fetch them, so the next default pass runs
                                    // SyncBoards.
                                    SyncState syncBoardsState = dal.GetItem<SyncState>(Global.SyncBoards);
                                    if (syncBoardsState.ID == 0)
                                    {
                                        syncBoardsState.Key = Global.SyncBoards;
                                    }

                                    syncBoardsState.IsMarkedToSync = true;
                                    dal.SaveItem<SyncState>(syncBoardsState);
                                }

                                newMessageReceived = true;

                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                }
            }




            // Check for any pending updates 

            IEnumerable<SyncUpdate> enum2 = dal.QueryRecords<SyncUpdate>("SELECT * FROM SyncUpdate");

            // Processes every queued key, including keys left by earlier runs and by
            // syncLatestPosts, and stops if the logged-in user changed.
            foreach (SyncUpdate update1 in enum2)
            {
                if (requestedUserId != coreInstance.LoggedInUserId)      //service called for different  user
                {
                    break;
                }

                int result = ProcessUpdate(update1.Key);

                // Result 0 deletes the key and result 2 counts a retry, with the key deleted after
                // 25. Result 1 leaves the key untouched and clears retVal, which suppresses the
                // "please wait" broadcast below.
                if (result == 0)
                {
                    dal.ExecuteScalerValue<int>("DELETE FROM SyncUpdate WHERE key = ?", update1.Key);
                }
                else if (result == 2)
                {
                    this.IncrementSyncUpdateRetry(update1.Key);
                }
                else
                {
                    retVal = false;
                }



            }



            // New posts produce a notification. Otherwise a forced call that parsed a listing with
            // no failed fetch tells the UI that new posts are being processed.
            if (newPostsCount > 0)
            {
                this.NotifyNewPosts();           //posts might have been added to board.
                newPostsCount = 0;
            }
            else
            {

                if (bForced == true && retVal == true)
                {

                    Intent intent = new Intent("gbPostsAvailability");
                    intent.PutExtra("resultCode", (int)HttpStatusCode.OK);
                    intent.PutExtra("displayName", "Going through new posts. Please wait...");


                    BroadcastCompletion(intent, 1);
                }
            }


            // After a parsed listing, each post still at Visibility 0 becomes visible.
            // ProcessUpdate stores a post's "vis" value there, and 1 when it is missing.
            if (newMessageReceived)
            {
                string newPostsId = string.Empty;
                List<object> newPostKeys = new List<object>();

                foreach (Post newPost in dal.QueryRecords<Post>("SELECT * FROM Post WHERE Visibility = 0"))
                {
                    // One '?' placeholder is built per post key; three posts give "?,?,?" and the
                    // three keys are passed as arguments.
                    if (string.IsNullOrEmpty(newPostsId))
                    {
                        newPostsId = "?";
                    }
                    else
                    {
                        newPostsId = newPostsId + ",?";
                    }

                    newPostKeys.Add(newPost.Key);
                }

                if (!string.IsNullOrEmpty(newPostsId))
                {
                    // NewPostSummary is cleared here, after NotifyNewPosts has already read it
                    // above.
                    dal.ExecuteScalerValue<int>("DELETE FROM NewPostSummary");

                    dal.ExecuteScalerValue<int>("UPDATE Post SET Visibility = 1 WHERE key IN (" + newPostsId + ")", newPostKeys.ToArray());

                    // Boards of type 1 that hold any of these posts are marked for sync.
                    dal.ExecuteScalerValue<int>("UPDATE Board SET IsMarkedToSync = 1 WHERE type = 1 AND key IN (SELECT boardId FROM Post WHERE key IN (" + newPostsId + "))", newPostKeys.ToArray());
                }

            }



            return bBroadcastNewPostReceived;
        }



        /// <summary>
        /// Builds the new-post broadcast from NewPostSummary, which holds one row per board with
        /// its unread count. A single board gets a message naming it, plus its id and unread count.
        /// Several boards get totals; rows with 2 and 3 unread give "5 new posts from 2 subscribed
        /// boards".
        /// </summary>
        private void NotifyNewPosts()
        {

            List<NewPostSummary> newPostsList = dal.QueryRecords<NewPostSummary>("SELECT * FROM NewPostSummary");

            if (newPostsList != null && newPostsList.Count > 0)
            {

                Intent intent = new Intent(Global.BRNewPostReceived);



                if (newPostsList.Count == 1)
                {
                    // The board's display name is read by the summary row's key, so the row key is
                    // a board id.
                    string displayName = dal.ExecuteScalerValue<string>("SELECT dn FROM Board WHERE key = ?", newPostsList[0].Key);

                    // Singular and plural texts are chosen by that board's unread count.
                    if (newPostsList[0].TotalUnread == 1)
                    {
                        intent.PutExtra("gMsg", "You received 1 new post from " + displayName + ".");
                        intent.PutExtra("title", "Sytaro: New post");
                    }
                    else
                    {
                        intent.PutExtra("gMsg", "You received " + newPostsList[0].TotalUnread + " new posts from " + displayName + ".");
                        intent.PutExtra("title", "Sytaro: New posts");
                    }


                    intent.PutExtra("boardId", newPostsList[0].Key);
                    intent.PutExtra("unreadCount", newPostsList[0].TotalUnread);
                }
                else
                {
                    int totalPostCount = 0;

                    for (int i = 0; i < newPostsList.Count; i++)
                    {
                        totalPostCount = totalPostCount + newPostsList[i].TotalUnread;
                    }

                    intent.PutExtra("gMsg", "You received " + totalPostCount + " new posts from " + newPostsList.Count + " subscribed boards.");
                    intent.PutExtra("title", "Sytaro: New posts");


                }

              

                // Nothing is sent when the summary table is empty.
                BroadcastCompletion(intent, 3);
            }

        }

        /// <summary>
        /// Applies one update key of the form "user;id;type;board;..." and returns a status. 0
        /// means settled and the caller deletes the key, 1 means the post file could not be
        /// fetched, and 2, the starting value, means try again later. Malformed keys and unknown
        /// types return 0, so they are dropped rather than retried.
        /// </summary>
        private int ProcessUpdate(string updateKey)
        {
            if (string.IsNullOrEmpty(updateKey))         //corresponds to new design
            {
                return 0;
            }

            // Fields are split on ';', so no field of the key can contain ';'.
            string[] updateMetadata = updateKey.Split(';');

            if (updateMetadata.Length < 3)
            {
                return 0;
            }

            // Starting at 2 makes any path that leaves without setting result count as a later
            // retry.
            int result = 2;

            switch (updateMetadata[2])
            {
                // New post
                case "A":
                    {
                        if (updateMetadata.Length < 4)
                        {
                            return 0;
                        }

                        // Find the post if already exist

                        Post post1 = dal.GetItem<Post>(updateMetadata[1]);

                        // A post that is already stored settles the key, so a key repeated in a
                        // listing does not create a duplicate.
                        if (post1.ID != 0)
                        {
                            result = 0;
                            break;
                        }

                        // need to download message from server. So download it quick

                        PostDownloadQuickDetail quickDetail1 = dal.QueryRecord<PostDownloadQuickDetail>("SELECT b.accessType, p.storageNameSuf FROM Board AS b INNER JOIN BoardPost AS p ON b.key = p.boardId WHERE b.key = ?", updateMetadata[3]);

                        if (string.IsNullOrEmpty(quickDetail1.AccessType) || string.IsNullOrEmpty(quickDetail1.StorageNameSuffix))
                        {
                            return 0;                //Board or post has been removed

                        }

                        string postItemURL = string.Empty;
                        // For board "b1" and post "p1" the URL is the base URI followed by
                        // "Public/BoardProfile/b1/BoardPostItem/<suffix>/p1", with "Private" in
                        // place of "Public" for private boards.
                        if (quickDetail1.AccessType == "Public")
                        {
                            postItemURL = coreInstance.AzureBaseUri + "Public/BoardProfile/" + updateMetadata[3] + "/BoardPostItem/" + quickDetail1.StorageNameSuffix + "/" + updateMetadata[1];
                        }
                        else if (quickDetail1.AccessType == "Private")
                        {
                            postItemURL = coreInstance.AzureBaseUri + "Private/BoardProfile/" + updateMetadata[3] + "/BoardPostItem/" + quickDetail1.StorageNameSuffix + "/" + updateMetadata[1];
                        }
                        else
                        {
                            return 0;             // not an error
                        }

                        if (string.IsNullOrEmpty(postItemURL))
                        {
                            return 0;            //not an error //column value might be corrupt
                        }

                        string postItemContents = string.Empty;

                        // The body is returned through the ref string, and the status decides what
                        // follows.
                        HttpStatusCode fileStatusCode1 = ApiBase.DownloadString(postItemURL, ref postItemContents, coreInstance.WebRequestSyncService, true);

                        if (fileStatusCode1 == System.Net.HttpStatusCode.NotFound)
                        {
                            return 0;           //corresponds to delete clause, not an error
                        }
                        else if (fileStatusCode1 == System.Net.HttpStatusCode.OK)
                        {

                            if (string.IsNullOrEmpty(postItemContents))
                            {
                                return 0;            //column value might be corrupt
                            }

                            // A JSON parse error here is not caught in this method, so the
                            // exception leaves ProcessUpdate.
                            JsonValue jValue1 = JsonValue.Parse(postItemContents);

                            // The post type selects one of three builders; any other type keeps
                            // result 2.
                            string pDet1 = jValue1.Get("type").AsString();

                            if (pDet1 == "text")
                            {

                                Post newPost2 = new Post();

                                // Text posts are stored as Type 1 and file posts below as Types 2
                                // and 3, each with Direction 1.
                                newPost2.Type = 1;
                                newPost2.Direction = 1;

                                newPost2.BoardId = updateMetadata[3];
                                newPost2.Version = jValue1.Get("version").AsString();
                                newPost2.Key = jValue1.Get("id").AsString();
                                // The server time is parsed and then converted to UTC before
                                // storing.
                                newPost2.PostedAt = DateTime.Parse(jValue1.Get("time").AsString()).ToUniversalTime();

                                newPost2.ReceivedAt = DateTime.UtcNow;
                                newPost2.IsRatingEnabled = true;

                                newPost2.ContentEncoding = jValue1.Get("cEnc").AsString();


                                // Base64 text is decoded as UTF-8. An empty encoding stores "cnt"
                                // as given, and any other encoding leaves Content unset.
                                if (newPost2.ContentEncoding == "b64/utf8")          //required to holde newlines
                                {
                                    newPost2.Content = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(jValue1.Get("cnt").AsString()));

                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(newPost2.ContentEncoding))
                                    {
                                        newPost2.Content = jValue1.Get("cnt").AsString();
                                    }
                                }

                                newPost2.State = -2;              // -2 is the minimum state. WaitingToDownload state now
                                newPost2.PostedByUser = jValue1.Get("postedBy").AsString();
                                newPost2.PostedBy = jValue1.Get("postedByUserName").AsString();

                                // A missing "vis" value stores 1; a 0 marks the post for the
                                // visibility sweep at the end of SyncUpdates.
                                newPost2.Visibility = jValue1.Get("vis").AsInteger() == null ? 1 : (int)jValue1.Get("vis").AsInteger();

                                // When AddPost returns false, result 2 keeps the key queued so the
                                // post is tried again later.
                                if (Global.AddPost(newPost2, dal) == true)
                                {
                                    newPostsCount++;


                                    BroadcastCompletion(coreInstance.TEXT_POST_RECEIVED, 1, (int)HttpStatusCode.OK, updateMetadata[3]);                // required for activity indicator

                                    result = 0;
                                }
                                else
                                {
                                    result = 2;
                                }
                            }
                            else if (pDet1 == "file")
                            {
                                Post newPost2 = new Post();

                                // File posts are stored as Type 2 with state -6.
                                newPost2.Type = 2;
                                newPost2.Direction = 1;
                                newPost2.State = -6;                    //default

                                newPost2.BoardId = updateMetadata[3];
                                newPost2.Version = jValue1.Get("version").AsString();
                                newPost2.Key = jValue1.Get("id").AsString();
                                newPost2.PostedAt = DateTime.Parse(jValue1.Get("time").AsString()).ToUniversalTime();

                                newPost2.ReceivedAt = DateTime.UtcNow;
                                newPost2.IsRatingEnabled = true;

                                newPost2.Content = jValue1.Get("cnt").AsString();
                                // For file posts, "cEnc" holds the file name that is used below to
                                // build the local path.
                                newPost2.ContentEncoding = jValue1.Get("cEnc").AsString();

                                newPost2.FileSizeText = jValue1.Get("sizeText").AsString();


                                newPost2.Visibility = jValue1.Get("vis").AsInteger() == null ? 1 : (int)jValue1.Get("vis").AsInteger();

                                // Without a file name the method returns the current result, 2, so
                                // the key is retried.
                                if (string.IsNullOrEmpty(newPost2.ContentEncoding))
                                    return result;

                                string fileName = newPost2.ContentEncoding;

                                // The local file goes under the post images folder, in a subfolder
                                // named after the board.
                                string tempLocation = Path.Combine(coreInstance.SPBoardPostImagesPath, newPost2.BoardId, fileName);

                                // GetUniqueFilePath receives the path by ref. A false return ends
                                // with result 2.
                                if (!FileSystem.GetUniqueFilePath(ref tempLocation))
                                {
                                    return result;
                                }

                                // The resolved path must stay within the board's folder. A name
                                // such as "../x" resolves outside it and ends with result 2, so no
                                // post is stored for it.
                                if (!IsInsideFolder(Path.Combine(coreInstance.SPBoardPostImagesPath, newPost2.BoardId), tempLocation))
                                {
                                    return result;
                                }

                                PostFields postFields = null;

                                newPost2.LocalImageFileName = Path.GetFileName(tempLocation);
                                newPost2.FileExtension = FileSystem.GetFileExtension(tempLocation);

                                newPost2.PostedByUser = jValue1.Get("postedBy").AsString();
                                newPost2.PostedBy = jValue1.Get("postedByUserName").AsString();


                                if (Global.AddPost(newPost2, dal) == true)
                                {
                                    newPostsCount++;



                                    // A file checksum from the server is kept in PostFields, and a
                                    // new row is created when the post has none.
                                    string documentChecksum = jValue1.Get("chksum").AsString();

                                    if (!string.IsNullOrEmpty(documentChecksum))
                                    {
                                        postFields = dal.GetItem<PostFields>(newPost2.Key);
                                        if (postFields.ID == 0)
                                        {
                                            postFields.Key = newPost2.Key;
                                            postFields.BoardId = newPost2.BoardId;
                                        }

                                        postFields.FileChecksum = documentChecksum;

                                        dal.SaveItem<PostFields>(postFields);
                                    }

                                    // A setting of 4 turns auto-download off. 1 downloads on any
                                    // connection, 2 only on connection type 2 and 3 only on type
                                    // 1, and type 0 means no connection.
                                    int autoDownloadSetting = Global.GetMediaAutoDownloadSetting();

                                    if (autoDownloadSetting != 4)
                                    {
                                        int connectivityType = Global.GetInternetConnectionType();

                                        if (connectivityType != 0)
                                        {
                                            // Request auto downloading.
                                            if (autoDownloadSetting == 1 || (autoDownloadSetting == 2 && connectivityType == 2) ||
                                                (autoDownloadSetting == 3 && connectivityType == 1))
                                            {
                                                // The download is handed to the file sync service as
                                                // a separate "downloadmedia" command for this post.
                                                Intent fileSyncServiceIntent = new Intent(this, coreInstance.TypeFileSyncService);

                                                fileSyncServiceIntent.PutExtra("serviceCommand", "downloadmedia");
                                                fileSyncServiceIntent.PutExtra("postId", newPost2.Key);
                                                StartService(fileSyncServiceIntent);
                                            }
                                        }
                                    }

                                    // Sent for file posts too, using the same action as for text
                                    // posts.
                                    BroadcastCompletion(coreInstance.TEXT_POST_RECEIVED, 1, (int)HttpStatusCode.OK, updateMetadata[3]);

                                    result = 0;
                                }
                                else
                                {
                                    result = 2;
                                }

                            }
                            else if (pDet1 == "file2")
                            {
                                Post newPost2 = new Post();

                                // "file2" posts follow the file path above as Type 3, with one
                                // addition for audio files.
                                newPost2.Type = 3;
                                newPost2.Direction = 1;
                                newPost2.State = -6;              // default

                                newPost2.BoardId = updateMetadata[3];
                                newPost2.Version = jValue1.Get("version").AsString();
                                newPost2.Key = jValue1.Get("id").AsString();
                                newPost2.PostedAt = DateTime.Parse(jValue1.Get("time").AsString()).ToUniversalTime();

                                newPost2.ReceivedAt = DateTime.UtcNow;
                                newPost2.IsRatingEnabled = true;

                                newPost2.Content = jValue1.Get("cnt").AsString();
                                newPost2.ContentEncoding = jValue1.Get("cEnc").AsString();

                                newPost2.FileSizeText = jValue1.Get("sizeText").AsString();


                                newPost2.Visibility = jValue1.Get("vis").AsInteger() == null ? 1 : (int)jValue1.Get("vis").AsInteger();

                                if (string.IsNullOrEmpty(newPost2.ContentEncoding))
                                    return result;

                                string fileName = newPost2.ContentEncoding;

                                string tempLocation = Path.Combine(coreInstance.SPBoardPostImagesPath, newPost2.BoardId, fileName);

                                if (!FileSystem.GetUniqueFilePath(ref tempLocation))
                                {
                                    return result;
                                }

                                if (!IsInsideFolder(Path.Combine(coreInstance.SPBoardPostImagesPath, newPost2.BoardId), tempLocation))
                                {
                                    return result;
                                }

                                newPost2.LocalImageFileName = Path.GetFileName(tempLocation);
                                newPost2.FileExtension = FileSystem.GetFileExtension(tempLocation);

                                newPost2.PostedByUser = jValue1.Get("postedBy").AsString();
                                newPost2.PostedBy = jValue1.Get("postedByUserName").AsString();

                                // For files ending in ".m4a" the audio duration is set to -1
                                // before the post is saved.
                                if (newPost2.FileExtension.ToLower() == ".m4a")
                                {
                                    // Audio file
                                    newPost2.AudioDurationInMs = -1;
                                }

                                if (Global.AddPost(newPost2, dal) == true)
                                {
                                    newPostsCount++;

                                    string documentChecksum = jValue1.Get("chksum").AsString();

                                    if (!string.IsNullOrEmpty(documentChecksum))
                                    {
                                        PostFields postFields = dal.GetItem<PostFields>(newPost2.Key);
                                        if (postFields.ID == 0)
                                        {
                                            postFields.Key = newPost2.Key;
                                            postFields.BoardId = newPost2.BoardId;
                                        }

                                        postFields.FileChecksum = documentChecksum;

                                        dal.SaveItem<PostFields>(postFields);
                                    }

                                    int autoDownloadSetting = Global.GetMediaAutoDownloadSetting();

                                    if (autoDownloadSetting != 4)
                                    {
                                        int connectivityType = Global.GetInternetConnectionType();

                                        if (connectivityType != 0)
                                        {
                                            // Request auto downloading.
                                            if (autoDownloadSetting == 1 || (autoDownloadSetting == 2 && connectivityType == 2) ||
                                                (autoDownloadSetting == 3 && connectivityType == 1))
                                            {
                                                Intent fileSyncServiceIntent = new Intent(this, coreInstance.TypeFileSyncService);

                                                fileSyncServiceIntent.PutExtra("serviceCommand", "downloadmedia");
                                                fileSyncServiceIntent.PutExtra("postId", newPost2.Key);
                                                StartService(fileSyncServiceIntent);
                                            }
                                        }
                                    }
                                    BroadcastCompletion(coreInstance.TEXT_POST_RECEIVED, 1, (int)HttpStatusCode.OK, updateMetadata[3]);

                                    result = 0;
                                }
                                else
                                {
                                    result = 2;
                                }
                            }

                        }
                        else
                        {
                            // Any status other than 404 or OK returns 1, which leaves the key
                            // queued and clears retVal in SyncUpdates.
                            result = 1;
                        }

                        break;
                    }

                // Board profile updated

                case "B":
                    {
                        // Field 4 is compared with the board's stored profileUpdatedAt; when they
                        // are equal the profile is current and the key is settled.
                        if (updateMetadata.Length < 5)
                        {
                            return 0;
                        }

                        if (dal.ExecuteScalerValue<string>("SELECT profileUpdatedAt FROM Board WHERE key = ?", updateMetadata[3]) == updateMetadata[4])
                        {
                            return 0;
                        }

                        int detailsResult = SyncBoardDetails(updateMetadata[3]);

                        // 0 broadcasts a board refresh and 1 passes the fetch failure on. A 2 from
                        // SyncBoardDetails keeps this method's starting value of 2.
                        if (detailsResult == 0)
                        {
                            result = 0;
                            BroadcastCompletion(coreInstance.BROADCAST_REFRESH_BOARDS, 1, (int)HttpStatusCode.OK, updateMetadata[3]);
                        }
                        else if (detailsResult == 1)
                        {
                            result = 1;
                        }

                        break;
                    }

                // Profile picture updated

                case "V":
                    {
                        // Field 4 carries the picture token; a board already holding that token
                        // needs no work.
                        if (updateMetadata.Length < 5)
                        {
                            return 0;
                        }

                        if (dal.ExecuteScalerValue<string>("SELECT ThumbPicUpdateToken FROM Board WHERE key = ?", updateMetadata[3]) == updateMetadata[4])
                        {
                            return 0;         // Already updated
                        }

                        // A token equal to the fixed string stores that token, deletes both local
                        // picture files and broadcasts a refresh, without any download.
                        if (updateMetadata[4] == "$x<E81QL0Ku+/mW(z0=Y{Hba9.skP(q/UWgBFo021mR-lH}goJg80>e9#]7h%F%O/")
                        {
                            Board board1 = dal.GetItem<Board>(updateMetadata[3]);

                            if (board1.ID != 0)
                            {
                                board1.ThumbPicUpdateToken = updateMetadata[4];
                                dal.SaveItem<Board>(board1);
                            }

                            // Errors from the file deletions are ignored, so missing files do not
                            // block the update.
                            try
                            {

                                File.Delete(Path.Combine(coreInstance.SPBoardProfileTnImagesPath, updateMetadata[3]));
                                File.Delete(Path.Combine(coreInstance.SPBoardProfileImagesPath, updateMetadata[3] + "_original"));
                            }
                            catch (System.Exception)
                            {

                            }

                            BroadcastCompletion(coreInstance.BROADCAST_REFRESH_PROFILEPIC, 1, (int)HttpStatusCode.OK, updateMetadata[3]);
                            return 0;
                        }

                        // Otherwise a new thumbnail is downloaded. On OK the token is stored, the
                        // local original file is deleted and a refresh is broadcast.
                        HttpStatusCode httpStatusCode = this.DownloadProfilePicture(updateMetadata[3]);
                        if (httpStatusCode == System.Net.HttpStatusCode.OK)
                        {
                            Board cachedBoard = dal.GetItem<Board>(updateMetadata[3]);

                            if (cachedBoard.ID != 0)
                            {
                                cachedBoard.ThumbPicUpdateToken = updateMetadata[4];
                                dal.SaveItem<Board>(cachedBoard);

                            }

                            try
                            {
                                File.Delete(Path.Combine(coreInstance.SPBoardProfileImagesPath, updateMetadata[3] + "_original"));
                            }
                            catch (System.Exception)
                            {

                            }

                            BroadcastCompletion(coreInstance.BROADCAST_REFRESH_PROFILEPIC, 1, (int)HttpStatusCode.OK, updateMetadata[3]);

                            result = 0;

                        }
                        else if (httpStatusCode == System.Net.HttpStatusCode.NotFound)
                        {
                            result = 0;
                        }
                        else
                        {
                            result = 1;
                        }

                        break;
                    }

                // Board blocked

                case "R":
                    {
                        // Field 5 is compared with this user: for the user's own action the board
                        // becomes Type 2, otherwise a message names field 4 as the actor.
                        if (updateMetadata.Length >= 6)
                        {
                            if (this.userId == updateMetadata[5])
                            {
                                Board board1 = dal.GetItem<Board>(updateMetadata[3]);

                                if (board1.Type != 2)
                                {
                                    board1.Type = 2;
                                    dal.SaveItem<Board>(board1);

                                    BroadcastCompletion(coreInstance.BROADCAST_REFRESH_BOARDS, 1, 200, updateMetadata[3]);
                                }
                            }
                            else
                            {
                                string dn = dal.ExecuteScalerValue<string>("SELECT dn FROM Board WHERE key = ?",
                                    updateMetadata[3]);

                                if (!string.IsNullOrEmpty(dn))
                                {
                                    Intent intent = new Intent(coreInstance.BROADCAST_BOARD_NAME_CHANGED);
                                    intent.PutExtra("boardId", updateMetadata[3]);
                                    intent.PutExtra("dn", dn);
                                    intent.PutExtra("displayName", "The board " + dn + " has been blocked by " + updateMetadata[4] + ".");
                                    BroadcastCompletion(intent, 4);
                                }
                            }
                        }

                        result = 0;

                        break;
                    }

                // Board access type updated

                case "T":
                    {
                        // Needs seven fields. The user's own change sets Type 1. Another user's
                        // change sets Type 3, takes the subscriber text from field 6 and sends a
                        // message.
                        if (updateMetadata.Length >= 7)
                        {
                            if (this.userId == updateMetadata[5])
                            {
                                Board board1 = dal.GetItem<Board>(updateMetadata[3]);

                                if (board1.Type != 1)
                                {
                                    board1.Type = 1;
                                    dal.SaveItem<Board>(board1);

                                    BroadcastCompletion(coreInstance.BROADCAST_REFRESH_BOARDS, 1, 200, updateMetadata[3]);
                                }
                            }
                            else
                            {
                                Board board1 = dal.GetItem<Board>(updateMetadata[3]);

                                if (board1.ID != 0)
                                {
                                    board1.Type = 3;
                                    board1.SubscriberCountText = updateMetadata[6];
                                    dal.SaveItem<Board>(board1);

                                    Intent intent = new Intent(coreInstance.BROADCAST_BOARD_TYPE_CHANGED);
                                    intent.PutExtra("boardId", updateMetadata[3]);
                                    intent.PutExtra("displayName", "The board " + board1.Dn + " has been changed to private by " + updateMetadata[4] + ".");

                                    BroadcastCompletion(intent, 4);

                                    BroadcastCompletion(coreInstance.BROADCAST_REFRESH_BOARDS, 1, 200, updateMetadata[3]);
                                }
                            }
                        }

                        result = 0;

                        break;
                    }

                // Board state updated

                case "U":
                    {
                        // The user's own change sets Type 3. For another user a message is sent,
                        // using a generic text when field 4 is empty.
                        if (updateMetadata.Length >= 6)
                        {
                            if (this.userId == updateMetadata[5])
                            {
                                Board board1 = dal.GetItem<Board>(updateMetadata[3]);

                                if (board1.Type != 3)
                                {
                                    board1.Type = 3;
                                    dal.SaveItem<Board>(board1);

                                    BroadcastCompletion(coreInstance.BROADCAST_REFRESH_BOARDS, 1, 200, updateMetadata[3]);
                                }
                            }
                            else
                            {
                                string dn = dal.ExecuteScalerValue<string>("SELECT dn FROM Board WHERE key = ?", updateMetadata[3]);

                                if (!string.IsNullOrEmpty(dn))
                                {
                                    Intent intent = new Intent("gbBoardStateChanged");
                                    intent.PutExtra("boardId", updateMetadata[3]);
                                    intent.PutExtra("dn", dn);

                                    if (string.IsNullOrEmpty(updateMetadata[4]))
                                    {
                                        intent.PutExtra("displayName", "The board " + dn + " has been updated.");
                                    }
                                    else
                                    {
                                        intent.PutExtra("displayName", updateMetadata[4] + " has updated the board " + dn + ".");
                                    }

                                    BroadcastCompletion(intent, 4);
                                }
                            }
                        }

                        result = 0;

                        break;
                    }

                // Board removed

                case "P":
                    {
                        // A board that still exists locally is set to Type 3, and the user gets a
                        // message and a refresh.
                        if (updateMetadata.Length >= 4)
                        {
                            // Check that board actually exist

                            Board board1 = dal.GetItem<Board>(updateMetadata[3]);

                            if (board1.ID != 0)
                            {
                                board1.Type = 3;
                                dal.SaveItem<Board>(board1);

                                Intent intent = new Intent(coreInstance.BROADCAST_BOARD_TYPE_CHANGED);
                                intent.PutExtra("boardId", updateMetadata[3]);
                                intent.PutExtra("displayName", "The board " + board1.Dn + " has been removed! As requested by the board creator.");

                                BroadcastCompletion(intent, 4);
                                BroadcastCompletion(coreInstance.BROADCAST_REFRESH_BOARDS, 1, 200, updateMetadata[3]);
                            }
                        }

                        result = 0;

                        break;
                    }

                // Follow an already followed board

                case "F":
                    {

                        // A board that is not stored locally is followed with fields 3, 5, 4 and 6
                        // in that order. A failed follow keeps result 2, so the key is retried.
                        if (updateMetadata.Length < 7)
                        {
                            return 0;
                        }

                        if (dal.GetItem<Board>(updateMetadata[3]).ID == 0)
                        {
                            // Board has been not not been sunscribed by the user.
                            // So follow it and let who ever notices first

                            bool followResult = Global.FollowAlreadyFollowedBoard(coreInstance, Android.App.Application.Context, dal,
                                updateMetadata[3], updateMetadata[5], updateMetadata[4], updateMetadata[6]);

                            if (followResult == true)
                            {
                                result = 0;

                                BroadcastCompletion(coreInstance.BROADCAST_FOLLOW_BOARD_COMPLETED, 1, (int)HttpStatusCode.OK,
                                        updateMetadata[3]);
                            }

                            break;
                        }
                        else
                        {
                            result = 0;
                        }

                        break;
                    }

                // Delete board
                case "E":
                    {
                        if (updateMetadata.Length < 4)
                        {
                            return 0;
                        }

                        // The presence of a FollowBoardQueue row for the board picks the cleanup.
                        // With no row the whole board is deleted locally; with one only its posts
                        // are removed.
                        if (dal.GetItem<FollowBoardQueue>(updateMetadata[3]).ID == 0)
                        {
                            // Board has been removed. Was subscribed board. Not followedboard
                            AppService.DeleteBoardFromLocalDb(dal, updateMetadata[3], coreInstance.SPBoardProfileImagesPath,
                                                                   coreInstance.SPBoardProfileTnImagesPath,
                                                                   coreInstance.SPBoardPostImagesPath,
                                                                   coreInstance.SPBoardPostImagesThumbnailsPath);

                            BroadcastCompletion(coreInstance.BROADCAST_REFRESH_POSTS, 1, (int)HttpStatusCode.OK, updateMetadata[3]);

                            BroadcastCompletion(coreInstance.BROADCAST_REFRESH_BOARDS, 1, (int)HttpStatusCode.OK, updateMetadata[3]);
                        }
                        else
                        {
                            AppService.DeleteBoardPostsFromLocalDb(dal, updateMetadata[3], coreInstance.SPBoardPostImagesPath,
                                                                   coreInstance.SPBoardPostImagesThumbnailsPath);

                            BroadcastCompletion(coreInstance.BROADCAST_REFRESH_POSTS, 1, (int)HttpStatusCode.OK, updateMetadata[3]);
                        }

                        result = 0;

                        break;
                    }

                // Board delisted

                case "S":
                    {
                        // An existing board gets the value 5 in localDn, and the user gets a
                        // message and a refresh.
                        if (updateMetadata.Length < 4)
                        {
                            return 0;
                        }

                        Board board1 = dal.GetItem<Board>(updateMetadata[3]);

                        if (board1.ID != 0)
                        {
                            dal.ExecuteScalerValue<int>("UPDATE Board SET localDn = ? WHERE Board.key = ?", 5, board1.Key);

                            Intent intent = new Intent("gbBoardDelisted");
                            intent.PutExtra("boardId", updateMetadata[3]);
                            intent.PutExtra("displayName", "The board " + board1.Dn + " has been delisted.");

                            BroadcastCompletion(intent, 4);

                            BroadcastCompletion(coreInstance.BROADCAST_REFRESH_BOARDS, 1, 200, updateMetadata[3]);
                        }

                        result = 0;

                        break;
                    }

                // SubscriberCount

                case "J":
                    {
                        // Field 4 becomes the subscriber text, but only for boards of Type 1; the
                        // "K" case below handles every other type.
                        if (updateMetadata.Length >= 5)
                        {

                            Board board1 = dal.GetItem<Board>(updateMetadata[3]);
                            if (board1.ID != 0 && board1.Type == 1)
                            {
                                board1.SubscriberCountText = updateMetadata[4];

                                dal.SaveItem<Board>(board1);
                            }
                        }

                        result = 0;

                        break;
                    }

                // SubscriberCountText 

                case "K":
                    {
                        if (updateMetadata.Length >= 5)
                        {
                            Board board1 = dal.GetItem<Board>(updateMetadata[3]);
                            if (board1.ID != 0 && board1.Type != 1)
                            {
                                board1.SubscriberCountText = updateMetadata[4];

                                dal.SaveItem<Board>(board1);
                            }
                        }

                        result = 0;

                        break;
                    }

                // Board dn updated

                case "L":
                    {
                        if (updateMetadata.Length < 5)
                        {
                            return 0;
                        }

                        // The display name from field 4 is stored when the board exists.
                        Board board1 = dal.GetItem<Board>(updateMetadata[3]);

                        if (board1.ID != 0)
                        {
                            board1.Dn = updateMetadata[4];

                            dal.SaveItem<Board>(board1);
                        }

                        result = 0;

                        // The posts refresh is broadcast even when the board is not stored
                        // locally.
                        BroadcastCompletion(coreInstance.BROADCAST_REFRESH_POSTS, 1, (int)HttpStatusCode.OK, updateMetadata[3]);

                        break;
                    }

                // New Board acquired (not created)

                case "M":
                    {
                        // A board not stored locally is created from fields 3, 5, 4 and 6. An
                        // existing board is set to Type 1 and refreshed if needed.
                        if (updateMetadata.Length < 7)
                        {
                            return 0;
                        }

                        Board board1 = dal.GetItem<Board>(updateMetadata[3]);

                        if (board1.ID == 0)
                        {
                            bool bresult = Global.CreateAlreadyCreatedBoard(coreInstance, Android.App.Application.Context, dal,
                                  updateMetadata[3], updateMetadata[5], updateMetadata[4], updateMetadata[6]);

                            if (bresult == true)                  // event will be delievered externally
                            {
                                result = 0;

                                BroadcastCompletion(coreInstance.BROADCAST_FOLLOW_BOARD_COMPLETED, 1, (int)HttpStatusCode.OK,
                                        updateMetadata[3]);
                            }

                            break;
                        }
                        else
                        {
                            if (board1.Type != 1)
                            {
                                board1.Type = 1;
                                dal.SaveItem<Board>(board1);

                                BroadcastCompletion(coreInstance.BROADCAST_REFRESH_BOARDS, 1, (int)HttpStatusCode.OK, board1.Key);
                            }

                            result = 0;
                        }

                        break;
                    }

                // local dn updated

                case "N":
                    {
                        // When field 4 is this user, the board details are sent to the server
                        // again through the app service. Otherwise localDn is set to 4 and boards
                        // are refreshed.
                        if (updateMetadata.Length < 5)
                        {
                            return 0;
                        }

                        Board board1 = dal.GetItem<Board>(updateMetadata[3]);

                        if (board1.ID != 0)
                        {
                            if (userId == updateMetadata[4])
                            {

                                // No need to change since it is already changed

                                Intent startServiceIntent = new Intent(this, coreInstance.TypeAppService);

                                startServiceIntent.PutExtra("serviceCommand", "postBoardDetails");
                                startServiceIntent.PutExtra("boardId", board1.Key);
                                coreInstance.InitService(startServiceIntent);
                            }
                            else
                            {
                                // Update the local dn and notify to refresh

                                dal.ExecuteScalerValue<int>("UPDATE Board SET localDn = ? WHERE Board.key = ?", 4, board1.Key);

                                BroadcastCompletion(coreInstance.BROADCAST_REFRESH_BOARDS, 1, (int)HttpStatusCode.OK, board1.Key);
                            }
                        }

                        result = 0;

                        break;
                    }

                // Post rating updated

                case "Y":
                    {
                        // Field 4 is the post id, field 5 the rating and field 6 the submission
                        // count. Non-numeric values make Int32.Parse throw out of this method.
                        if (updateMetadata.Length < 7)
                        {
                            return 0;
                        }

                        bool ratingChanged = false;

                        Post post1 = dal.GetItem<Post>(updateMetadata[4]);

                        if (post1.ID != 0)
                        {
                            int rating = Int32.Parse(updateMetadata[5]);
                            if (rating != post1.Rating)
                            {
                                post1.Rating = rating;
                                ratingChanged = true;
                            }

                            int rateSubmitCount = Int32.Parse(updateMetadata[6]);
                            if (rateSubmitCount != post1.RateSubmitCount)
                            {
                                post1.RateSubmitCount = rateSubmitCount;
                                ratingChanged = true;
                            }

                            // As in PostRating, three or more submissions close rating on the
                            // post.
                            if (post1.RateSubmitCount >= 3 && post1.IsRatingEnabled == true)
                            {
                                post1.IsRatingEnabled = false;
                                ratingChanged = true;
                            }
                        }

                        // Saves and broadcasts only when a stored value changed, so repeating the
                        // key sends nothing.
                        if (ratingChanged == true)
                        {
                            dal.SaveItem<Post>(post1);

                            Intent intent = new Intent("gbPostRatingCalCompleted");
                            intent.PutExtra("resultCode", 200);
                            intent.PutExtra("boardId", post1.BoardId);
                            intent.PutExtra("postId", post1.Key);
                            intent.PutExtra("bCheckSubmissionCompleted", !post1.IsRatingEnabled);
                            intent.PutExtra("rate", post1.Rating);
                            BroadcastCompletion(intent, 1);
                        }

                        result = 0;

                        break;
                    }

                // Post rate suspended
                case "X":
                    {
                        // Fields 5 to 9 are the counts for rates 1 to 5, and the first twelve
                        // characters of field 1 are read as a UTC timestamp. Any error is
                        // swallowed and the key is still settled.
                        if (updateMetadata.Length < 10)
                        {
                            return 0;
                        }

                        try
                        {
                            PostRatingStat stat1 = dal.GetItem<PostRatingStat>(updateMetadata[4]);
                            if (stat1.ID != 0)
                            {
                                stat1.Closed = true;

                                // Parse the latest results from string

                                stat1.Rate1Count = Int32.Parse(updateMetadata[5]);
                                stat1.Rate2Count = Int32.Parse(updateMetadata[6]);
                                stat1.Rate3Count = Int32.Parse(updateMetadata[7]);
                                stat1.Rate4Count = Int32.Parse(updateMetadata[8]);
                                stat1.Rate5Count = Int32.Parse(updateMetadata[9]);

                                if (updateMetadata[1].Length >= 12)
                                {
                                    DateTime dt;

                                    if (DateTime.TryParseExact(updateMetadata[1].Substring(0, 12), "yyyyMMddHHmm",
                                        null, System.Globalization.DateTimeStyles.AssumeUniversal, out dt))
                                    {
                                        // When the stamp cannot be parsed, AsOn is set to the
                                        // local current time instead.
                                        stat1.AsOn = dt;
                                    }
                                    else
                                    {
                                        stat1.AsOn = DateTime.Now;
                                    }
                                }

                                dal.SaveItem<PostRatingStat>(stat1);
                            }
                        }
                        catch (System.Exception)
                        {

                        }

                        result = 0;
                        break;
                    }

                // Custom message
                case "G":
                    {
                        // first paraemters is of Type, next paramter is the message
                        if (updateMetadata.Length < 4)
                        {
                            return 0;
                        }

                        Intent intent3 = new Intent("gbCustomMessage");
                        intent3.PutExtra("displayName", updateMetadata[3]);
                        if (updateMetadata.Length >= 5)
                        {
                            intent3.PutExtra("notificationTitle", updateMetadata[4]);
                        }

                        BroadcastCompletion(intent3, 4);

                        result = 0;

                        break;
                    }

                // un linked by other user
                case "UL":
                    {
                        // When field 3 differs from the stored linked value, the link is reset to
                        // field 3 and the user is told.
                        if (updateMetadata.Length > 3 && updateMetadata[3] != coreInstance.LinkedMobile)
                        {
                            // Update the LinkedMobile or logout.

                            coreInstance.ResetLinkedMobile(updateMetadata[3]);

                            Intent intent6 = new Intent("gbCustomMessage");
                            intent6.PutExtra("displayName", "Sytaro smart reply feature has been reset!");

                            BroadcastCompletion(intent6, 4);
                        }

                        result = 0;
                        break;
                    }

                // linked with other user
                case "LK":
                    {
                        // This and the next case clear a non-empty linked value and tell the user.
                        if (updateMetadata.Length > 2 && !string.IsNullOrEmpty(coreInstance.LinkedMobile))
                        {
                            // Update the LinkedMobile or logout.

                            coreInstance.ResetLinkedMobile(string.Empty);

                            Intent intent6 = new Intent("gbCustomMessage");
                            intent6.PutExtra("displayName", "Sytaro smart reply feature has been reset!");

                            BroadcastCompletion(intent6, 4);
                        }

                        result = 0;
                        break;
                    }

                case "LD":
                    {
                        if (updateMetadata.Length > 2 && !string.IsNullOrEmpty(coreInstance.LinkedMobile))
                        {
                            // Update the LinkedMobile or logout.

                            coreInstance.ResetLinkedMobile(string.Empty);

                            Intent intent6 = new Intent("gbCustomMessage");
                            intent6.PutExtra("displayName", "Sytaro smart reply feature has been reset!");

                            BroadcastCompletion(intent6, 4);
                        }

                        result = 0;


                        break;
                    }

                // Unknown types are settled, so they are removed from the queue rather than
                // retried.
                default:

                    result = 0;

                    break;
            }


            return result;

        }

        /// <summary>
        /// Downloads one board's profile thumbnail into the thumbnail folder under the board id. It
        /// returns Conflict without a request when the board's access type or picture suffix is
        /// missing. Any access type other than "Public" uses the private path.
        /// </summary>
        public HttpStatusCode DownloadProfilePicture(string boardId)
        {
            ProfileDownloadQuickDetails quickDetails = dal.QueryRecord<ProfileDownloadQuickDetails>(
                "SELECT b.accessType, b.picNameSuf FROM Board AS b WHERE key = ?", boardId);
            if (string.IsNullOrEmpty(quickDetails.AccessType) ||
                string.IsNullOrEmpty(quickDetails.PictureNameSuffix))
            {
                return HttpStatusCode.Conflict;
            }

            string uri;
            if (quickDetails.AccessType == "Public")
            {
                uri = coreInstance.AzureBaseUri + "Public/BoardProfile/" + boardId + "/BoardPicture/Thumbnail/" + quickDetails.PictureNameSuffix;
            }
            else
            {
                uri = coreInstance.AzureBaseUri + "Private/BoardProfile/" + boardId + "/BoardPicture/Thumbnail/" + quickDetails.PictureNameSuffix;
            }

            // Download to the destination folder

            string localLocation = Path.Combine(coreInstance.SPBoardProfileTnImagesPath, boardId);

            // DownloadFile returns the HTTP status, which callers use to settle or keep their
            // queue rows.
            return ApiBase.DownloadFile(uri, localLocation, null, null, null,
                        coreInstance.WebRequestSyncService, true, "");

        }

        /// <summary>
        /// Stores a download's progress as the post's State and forwards it to
        /// coreInstance.UpdatePostProgress. Values of 100 or more are stored as 99.
        /// </summary>
        public void DownloadProgressMessageHandler(string postId, string boardId, int percentageCompleted)
        {
            if (percentageCompleted > 99)
            {
                percentageCompleted = 99;
            }

            // Update the post state        
            Post post1 = dal.GetItem<Post>(postId);
            post1.State = percentageCompleted;
            dal.SaveItem<Post>(post1);

            coreInstance.UpdatePostProgress(postId, boardId, percentageCompleted);

        }



        /// <summary>
        /// Fetches one board's details and copies them onto the stored board. It returns 0 when
        /// done, or when the board is gone locally or on the server (273). It returns 2 when the
        /// save fails, and 1, the default, for other API answers. A changed picture token queues a
        /// thumbnail download.
        /// </summary>
        private int SyncBoardDetails(string boardId)
        {

            int retVal = 1;            //  By default a delayed repair is required

            // fetch all the profile details again 

             // Get profile

                    ApiGetBoardDetails api2 = new ApiGetBoardDetails(coreInstance);
                    api2.boardId = boardId;

                    api2.Execute(coreInstance.WebRequestSyncService, dal, true, 45);

                    if (api2.ResultCode == 200)
                    {
                        Board item1Db = dal.GetItem<Board>(boardId);

                        if (item1Db.ID != 0)
                        {

                            item1Db.CreationTime = api2.CreationgTimeDt;

                            item1Db.Profile = api2.ProfileAsString;
                            item1Db.ProfileUpdatedAt = api2.ProfileUpdatedAt;
                            item1Db.SubscriberCountText = api2.SubscriberCountText;

                            item1Db.AccessType = api2.AccessType;
                            item1Db.Subscription = api2.Subscription;


                            item1Db.PictureNameSuffix = api2.PictureNameSuffix;

                            // A download is needed only when the token changed and the new token
                            // is not the fixed string that marks the picture-removal case
                            // elsewhere in this service.
                            bool refreshProfilePicture = (item1Db.ThumbPicUpdateToken != api2.ProfilePictureUpdateToken
                                 && api2.ProfilePictureUpdateToken != "$x<E81QL0Ku+/mW(z0=Y{Hba9.skP(q/UWgBFo021mR-lH}goJg80>e9#]7h%F%O/");

                            item1Db.ThumbPicUpdateToken = api2.ProfilePictureUpdateToken;

                            // The display name is taken from the server only for boards of Type 1.
                            if (item1Db.Type == 1)
                            {
                                item1Db.Dn = api2.ProfileDoc.dn;
                            }

                            item1Db.IsMarkedToSync = false;

                            // A zero return from SaveItem is treated as a failed save and gives 2.
                            if (dal.SaveItem<Board>(item1Db) != 0)
                            {
                                retVal = 0;

                                if (refreshProfilePicture)
                                {
                                    //start the profile download
                                    ProfilePicUpdate id1 = new ProfilePicUpdate();
                                    // The ProfilePicUpdate row is written first, so the picture is
                                    // still downloaded by the next default pass if the updateDisk
                                    // intent fails.
                                    id1.Key = boardId;
                                    dal.SaveItem<ProfilePicUpdate>(id1);

                                    // Request to update

                                    Android.Content.Intent startServiceIntent = new Android.Content.Intent(Android.App.Application.Context, coreInstance.TypeSyncService);

                                    startServiceIntent.PutExtra("serviceCommand", "updateDisk");
                                    startServiceIntent.PutExtra("boardId", boardId);

                                    coreInstance.InitService(startServiceIntent);

                                }

                            }
                            else
                            {
                                retVal = 2;
                            }
                        }
                        else
                        {
                            retVal = 0;           //corresponds to delete clause,      not an error
                        }

                    }
                    else if (api2.ResultCode == 273)
                    {
                        retVal = 0;           //corresponds to delete clause,      not an error
                    }

            return retVal;


        }


        /// <summary>
        /// Checks that a path resolves to a location inside baseFolder. With base "/d/b1" and path
        /// "/d/b1/../x", the full path "/d/x" does not start with "/d/b1/" and the check fails. The
        /// added separator keeps "/d/b10/x" from matching base "/d/b1".
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }

        /// <summary>
        /// Takes a SyncUpdate key and counts one more failed attempt. A row already at 25 or more
        /// is deleted, and a missing row is ignored.
        /// </summary>
        private void IncrementSyncUpdateRetry(string boardId)
        {
            SyncUpdate update1 = dal.GetItem<SyncUpdate>(boardId);

            if (update1.ID != 0)
            {
                if (update1.RetryCount >= 25)
                {
                    dal.ExecuteScalerValue<int>("DELETE FROM SyncUpdate WHERE key = ?", boardId);
                }
                else
                {
                    update1.RetryCount = update1.RetryCount + 1;
                    dal.SaveItem<SyncUpdate>(update1);
                }

            }

        }

        #endregion


    }

}
