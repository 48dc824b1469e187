/*
 * Runs one queued command per intent for the signed-in user. It drops intents whose user extra
 * differs from the current user, holds a wake lock while working, and reuses a per-user DAL across
 * intents. The command name from ServiceCommand selects a switch case. That case either calls a
 * server API object with a 45-second limit or cleans local database rows and image files. Results
 * go back as broadcast intents, and some commands also set busy/free state and result-code fields
 * on instance.App. A shared catch frees those states and broadcasts code 0, and static helpers
 * delete a board's posts or a whole board locally.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using Microsoft.WindowsAzure.MobileServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using Android.Support.V4.Content;
using Windows.Data.Json;


namespace SeldeMex
{
    /// <summary>
    /// The Service attribute lets the Android build register this class as a service. Its three
    /// fields live as long as the service object, so they carry over from one handled intent to the
    /// next.
    /// </summary>
    [Service]
    public class AppService : BaseIntentService
    {
        /// <summary>
        /// Cached data access object. It stays null until the first intent that passes the user
        /// check, and is then reused by later commands for the same user.
        /// </summary>
        private DAL dal = null;
        /// <summary>
        /// The user id the cached DAL was opened for. Comparing it with the current signed-in user
        /// is what decides whether the DAL must be reopened.
        /// </summary>
        private string dalUserId;
        /// <summary>
        /// Refreshed from the application at the start of every handled intent.
        /// DownloadProfilePicture reads it and the cached DAL, so that method works only after
        /// OnHandleIntent has assigned both.
        /// </summary>
        private Instance instance;

        /// <summary>
        /// The name passed to the base constructor is the only setup done here; all per-command
        /// work happens in OnHandleIntent.
        /// </summary>
        public AppService() : base("AppService")
        {
        }

        /// <summary>
        /// Flow: refresh instance, reject foreign-user intents, take the wake lock, open or reuse
        /// the DAL, run the matching command, then clear the web request and release the lock.
        /// Unmatched command names fall through the switch and only do the cleanup.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {
            // The base handler runs before the user check, so it also runs for intents that are
            // then dropped.
            base.OnHandleIntent(intent);

            // The cast sits outside the try block, so an application object of another type throws
            // before the wake lock is taken and is not reported by the catch below.
            MainApplication mainApplication = (MainApplication)Application;
            instance = mainApplication.CoreINST;
            // The comparison is on plain string equality. For example, an intent queued for user A
            // that arrives after user B signed in is dropped silently: no wake lock, no DAL change
            // and no broadcast.
            if (intent.GetStringExtra(StringTable.Get(652)) != instance.LoggedInUserId)
            {
                return;
            }


            // Taken only after the user check, so dropped intents never hold it. It is released at
            // the end of the method, after both normal completion and a caught exception.
            AcquireWakeLock();

            try
            {
                // The DAL is opened lazily and kept while the same user is signed in; another user
                // gets a DAL of their own.
                if (dal == null || dalUserId != instance.LoggedInUserId)
                {
                    // The DAL receives the signed-in user id and the shared DbLock from instance.
                    // Recording the user id right after keeps the reuse test correct for the next
                    // intent.
                    dal = new DAL(instance.LoggedInUserId, instance.DbLock);
                    dalUserId = instance.LoggedInUserId;
                }

                // Cases are tried top to bottom. The first is a literal name, and the rest compare
                // against StringTable entries through when-clauses, so the first matching clause
                // wins and each table lookup runs only when the switch reaches it.
                switch (ServiceCommand)
                {
                    case "DoCustomLogin":
                        {
                            // Sequence for tracked commands: mark busy, run the blocking Execute,
                            // store the result code, broadcast, then mark free. Freeing last means
                            // a reader that sees ASCFree also sees the stored result code.
                            instance.App.ApiCustomLoginState = Global.ASCBusy;
                            ApiCustomLogin api = new ApiCustomLogin(instance);
                            // Login id and password are read with the same extra keys that the
                            // register case uses.
                            api.loginId = intent.GetStringExtra(StringTable.Get(1208));
                            api.password = intent.GetStringExtra(StringTable.Get(632));
                            api.av = 22;
                            // Execute blocks this handler until the call finishes or the 45-second
                            // limit passes. It receives the service's own web request holder,
                            // which is cleared after the switch.
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            instance.App.ApiCustomLoginResultCode = api.ResultCode;
                            // The literal command name is the broadcast action. The result code
                            // and an empty text follow the 1 argument.
                            BroadcastCompletion("DoCustomLogin", 1, instance.App.ApiCustomLoginResultCode, string.Empty);
                            instance.App.ApiCustomLoginState = Global.ASCFree;
                        }
                        break;
                    case string command when command == StringTable.Get(3142):
                        {
                            //  Api state was set by application code to ASCBusy
                            instance.App.ApiLoginState = Global.ASCBusy;
                            // Unlike the custom login, this call takes no credentials from the
                            // intent. It sends the notification token and the last signed-in user
                            // and group ids from Global instead.
                            ApiLogin api = new ApiLogin(instance);
                            api.av = 22;
                            api.token = Global.GetNotificationToken();
                            api.lsuid = Global.GetLastLoggedinUserId();
                            api.lsgid = Global.GetLastLoggedinGroupId();
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            instance.App.ApiLoginResultCode = api.ResultCode;
                            BroadcastCompletion(StringTable.Get(3142), 1, instance.App.ApiLoginResultCode, string.Empty);
                            instance.App.ApiLoginState = Global.ASCFree;
                        }
                        break;
                    case string command when command == StringTable.Get(3378):
                        {
                            // The request fields are filled before the state is marked busy.
                            // Nothing reads them in between, so the order has the same effect as
                            // in the login cases.
                            ApiRegister api = new ApiRegister(instance);
                            api.loginId = intent.GetStringExtra(StringTable.Get(1208));
                            api.password = intent.GetStringExtra(StringTable.Get(632));
                            api.token = Global.GetNotificationToken();
                            api.lsuid = Global.GetLastLoggedinUserId();
                            api.lsgid = Global.GetLastLoggedinGroupId();

                            //  Api state was set by application code to ASCBusy
                            instance.App.ApiRegisterState = Global.ASCBusy;
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            instance.App.ApiRegisterResultCode = api.ResultCode;
                            BroadcastCompletion(StringTable.Get(3378), 1, instance.App.ApiRegisterResultCode, string.Empty);
                            instance.App.ApiRegisterState = Global.ASCFree;
                        }
                        break;
                    case string command when command == StringTable.Get(3774):
                        {
                            ApiSendAccountPassword api = new ApiSendAccountPassword(instance);
                            api.loginId = intent.GetStringExtra(StringTable.Get(1208));

                            //  Api state was set by application code to ASCBusy
                            instance.App.ApiSendAccountPasswordState = Global.ASCBusy;
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            instance.App.ApiSendAccountPasswordResultCode = api.ResultCode;
                            BroadcastCompletion(StringTable.Get(3774), 1, instance.App.ApiSendAccountPasswordResultCode, string.Empty);
                            instance.App.ApiSendAccountPasswordState = Global.ASCFree;
                        }
                        break;
                    case string command when command == StringTable.Get(1058):
                        {
                            // All four request values come from intent extras as given. Missing
                            // extras arrive as null strings.
                            ApiCreateBoard api = new ApiCreateBoard(instance);
                            api.boardId = intent.GetStringExtra(StringTable.Get(722));
                            api.dn = intent.GetStringExtra(StringTable.Get(786));
                            api.profile = intent.GetStringExtra(StringTable.Get(1092));
                            api.type = intent.GetStringExtra(StringTable.Get(14));

                            //  Api state was set by application code to ASCBusy
                            instance.App.ApiCreateBoardState = Global.ASCBusy;
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            // The result intent uses the command string itself as its action and
                            // always carries the result code and the board id, whatever the
                            // outcome.
                            Intent intent1 = new Intent(StringTable.Get(1058));
                            intent1.PutExtra(StringTable.Get(2494), api.ResultCode);
                            intent1.PutExtra(StringTable.Get(2506), api.boardId);

                            // Each outcome writes the same text to both message extras. Code 200
                            // embeds the board id, 278 takes a field from the server's JSON
                            // result, 274 uses a fixed text, and other codes use Global's default
                            // message for the code.
                            if (api.ResultCode == 200)
                            {
                                intent1.PutExtra(StringTable.Get(13928), StringTable.Get(13940) + api.boardId + StringTable.Get(13958));
                                intent1.PutExtra(StringTable.Get(13988), StringTable.Get(13940) + api.boardId + StringTable.Get(13958));
                            }
                            else if (api.ResultCode == 278)
                            {
                                // api.Result is read only in this branch, so the other codes do
                                // not depend on the response body.
                                intent1.PutExtra(StringTable.Get(14000), api.Result.Get(StringTable.Get(14020)).AsString());
                                intent1.PutExtra(StringTable.Get(13928), StringTable.Get(14032));
                                intent1.PutExtra(StringTable.Get(13988), StringTable.Get(14032));
                            }
                            else if (api.ResultCode == 274)
                            {
                                intent1.PutExtra(StringTable.Get(13928), StringTable.Get(14130));
                                intent1.PutExtra(StringTable.Get(13988), StringTable.Get(14130));
                            }
                            else
                            {
                                // The default message is computed once and reused for both extras
                                // behind the same prefix.
                                string defaultErrorMessage = Global.GetDefaultErrorMessage(api.ResultCode);
                                intent1.PutExtra(StringTable.Get(13928), StringTable.Get(14220) + defaultErrorMessage);
                                intent1.PutExtra(StringTable.Get(13988), StringTable.Get(14220) + defaultErrorMessage);
                            }

                            // The result code and board key are stored before the broadcast, so a
                            // reader that reacts to it or to ASCFree sees this call's values.
                            instance.App.ApiCreateBoardResultCode = api.ResultCode;
                            instance.App.ApiCreateBoardKey = api.boardId;

                            // The broadcast is sent through the overload that takes a prepared
                            // intent, passing 3 as its second argument.
                            BroadcastCompletion(intent1, 3);

                            instance.App.ApiCreateBoardState = Global.ASCFree;
                        }
                        break;
                    case string command when command == StringTable.Get(13772):
                        {
                            // The board id and an optional keyword select which of the board's
                            // posts are removed locally. No server call is made for this command.
                            string boardId = intent.GetStringExtra(StringTable.Get(14270));
                            string keyword = intent.GetStringExtra(StringTable.Get(1818));
                            string queryString;
                            // Both query forms pass every user value through EscapeSqlText. For
                            // example, board id b'1 is embedded as b''1, so the quote stays inside
                            // the SQL literal.
                            if (string.IsNullOrEmpty(keyword))
                            {
                                queryString = StringTable.Get(14290) + EscapeSqlText(boardId) + StringTable.Get(2542);
                            }
                            else
                            {
                                queryString = StringTable.Get(14290) + EscapeSqlText(boardId) + StringTable.Get(14366) + EscapeSqlText(keyword) + StringTable.Get(2656);
                            }

                            // The first query only finds the posts whose image files must go. The
                            // rows are removed afterwards by the second query, so files are
                            // deleted before the rows that name them.
                            List<Post> posts = dal.QueryRecords<Post>(queryString);
                            string postImagesPath = Path.Combine(instance.SPBoardPostImagesPath, boardId);
                            string postTnImagesPath = Path.Combine(instance.SPBoardPostImagesThumbnailsPath, boardId);
                            foreach (Post post in posts)
                            {
                                // Type 2 posts lose both the full image and the thumbnail. Type 3
                                // posts lose only the full image, and other types have no files
                                // removed.
                                if (post.Type == 2 || post.Type == 3)
                                {
                                    string tmpFile = Path.Combine(postImagesPath, post.LocalImageFileName);
                                    if (File.Exists(tmpFile)) File.Delete(tmpFile);

                                    if (post.Type == 2)
                                    {
                                        tmpFile = Path.Combine(postTnImagesPath, post.LocalImageFileName);
                                        if (File.Exists(tmpFile)) File.Delete(tmpFile);
                                    }
                                }
                            }

                            // Built like the select above, with a different leading statement, so
                            // the deleted rows match the posts whose images were just removed.
                            if (string.IsNullOrEmpty(keyword))
                            {
                                queryString = StringTable.Get(14396) + EscapeSqlText(boardId) + StringTable.Get(2542);
                            }
                            else
                            {
                                queryString = StringTable.Get(14396) + EscapeSqlText(boardId) + StringTable.Get(14366) + EscapeSqlText(keyword) + StringTable.Get(2656);
                            }

                            // The returned value is discarded; the call is made only for its
                            // effect on the database.
                            dal.ExecuteScalerValue<int>(queryString);

                            //  Reset unread post count for the board.
                            Global.ResetBoardUnreadCount(boardId, dal);

                            //  Update the board's post summary as it may have 
                            //  been affected on deletion of one or more posts.
                            Global.UpdateBoardPostSummary(boardId, dal);

                            // The first broadcast carries the board id. The conditional one below
                            // carries the keyword, and it is also sent for a keyword that lacks
                            // StringTable entry 1772 in any letter case. A keyword that contains
                            // that entry gets only the first broadcast.
                            BroadcastCompletion(StringTable.Get(14494), 1, 200, boardId);
                            // With no keyword given, the second broadcast is sent as well.
                            if (string.IsNullOrEmpty(keyword) || keyword.IndexOf(StringTable.Get(1772), System.StringComparison.OrdinalIgnoreCase) == -1)
                                BroadcastCompletion(StringTable.Get(14520), 1, 200, keyword);
                            break;
                        }
                    case string command when command == StringTable.Get(1492):
                        {
                            // Local-only removal: the whole board is deleted from the database and
                            // disk without a server call. The same two broadcast actions as the
                            // delete-posts and unfollow paths then follow.
                            string boardId = intent.GetStringExtra(StringTable.Get(722));
                            DeleteBoardFromLocalDb(dal, boardId, instance.SPBoardProfileImagesPath, instance.SPBoardProfileTnImagesPath, instance.SPBoardPostImagesPath, instance.SPBoardPostImagesThumbnailsPath);
                            BroadcastCompletion(StringTable.Get(14494), 1, 200, boardId);
                            BroadcastCompletion(StringTable.Get(14546), 1, 200, boardId);
                        }
                        break;
                    case string command when command == StringTable.Get(13808):
                        {
                            // GetFiles lists only the top-level files of the temp subfolder. It
                            // sits outside the inner try, so a missing folder throws to the outer
                            // catch, which broadcasts code 0.
                            string[] files = Directory.GetFiles(Path.Combine(instance.SPTempStoragePath, StringTable.Get(8122)));
                            try
                            {
                                foreach (string file in files)
                                {
                                    // If one delete fails, the inner catch swallows the exception
                                    // and ends the loop, so the remaining files stay on disk and
                                    // nothing is broadcast.
                                    File.Delete(file);
                                }
                            }
                            catch (Exception) { }
                        }
                        break;
                    case string command when command == StringTable.Get(1638):
                        {
                            // Follow marks its state busy and frees it, but it builds a full
                            // result intent instead of using the short broadcast form.
                            ApiFollowBoard api = new ApiFollowBoard(instance);
                            api.boardId = intent.GetStringExtra(StringTable.Get(722));
                            api.dn = intent.GetStringExtra(StringTable.Get(786));

                            //  Api state was set by application code to ASCBusy
                            instance.App.ApiFollowBoardState = Global.ASCBusy;
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            Intent intent1 = new Intent(StringTable.Get(1638));
                            intent1.PutExtra(StringTable.Get(2494), api.ResultCode);
                            intent1.PutExtra(StringTable.Get(2506), api.boardId);

                            // Codes 200 and 274 are treated alike and set only the second message
                            // extra. Code 273 sets both extras, 278 uses the server's message or a
                            // fixed fallback when it is empty, and other codes put different texts
                            // in the two extras.
                            if (api.ResultCode == 200 || api.ResultCode == 274)
                            {
                                intent1.PutExtra(StringTable.Get(13988), StringTable.Get(14584) + api.dn + StringTable.Get(14634));
                            }
                            else if (api.ResultCode == 273)
                            {
                                intent1.PutExtra(StringTable.Get(13928), StringTable.Get(14642) + api.dn + StringTable.Get(14662));
                                intent1.PutExtra(StringTable.Get(13988), StringTable.Get(14642) + api.dn + StringTable.Get(14662));
                            }
                            else if (api.ResultCode == 278)
                            {
                                string errorMsg = api.Result.Get(StringTable.Get(14020)).AsString();
                                if (string.IsNullOrEmpty(errorMsg))
                                {
                                    errorMsg = StringTable.Get(14746);
                                }
                                intent1.PutExtra(StringTable.Get(13928), StringTable.Get(14840) + errorMsg);
                                intent1.PutExtra(StringTable.Get(13988), StringTable.Get(14840) + errorMsg);
                            }
                            else
                            {
                                intent1.PutExtra(StringTable.Get(13928), Global.GetDefaultErrorMessage(api.ResultCode));
                                intent1.PutExtra(StringTable.Get(13988), StringTable.Get(14642) + api.dn + StringTable.Get(14890));
                            }

                            // Here the result code is stored after the broadcast, so a receiver
                            // should read the code from the intent's extra rather than from
                            // instance.App.
                            BroadcastCompletion(intent1, 3);

                            instance.App.ApiFollowBoardResultCode = api.ResultCode;
                            instance.App.ApiFollowBoardState = Global.ASCFree;
                        }
                        break;
                    case string command when command == StringTable.Get(5886):
                        {
                            // Unfollow keeps no busy/free state on instance.App; its only outputs
                            // are the local cleanup and the broadcast.
                            ApiUnfollowBoard api = new ApiUnfollowBoard(instance);
                            api.boardId = intent.GetStringExtra(StringTable.Get(722));
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            //  Delete the board's related content from local db once the board has been unfollowed
                            if (api.ResultCode == 200)
                            {
                                // Local data is removed only on code 200, and before the
                                // broadcast, so receivers of a success result already find the
                                // board gone.
                                DeleteBoardFromLocalDb(dal, api.boardId, instance.SPBoardProfileImagesPath, instance.SPBoardProfileTnImagesPath, instance.SPBoardPostImagesPath, instance.SPBoardPostImagesThumbnailsPath);
                            }

                            Intent intent1 = new Intent(StringTable.Get(14546));
                            intent1.PutExtra(StringTable.Get(2494), api.ResultCode);
                            intent1.PutExtra(StringTable.Get(2506), api.boardId);

                            if (api.ResultCode == 200)
                            {
                                // The board name in the message comes from the incoming intent's
                                // extra, not from the API object, which was given only the board
                                // id.
                                intent1.PutExtra(StringTable.Get(13928), StringTable.Get(2542) + intent.GetStringExtra(StringTable.Get(786)) + StringTable.Get(14956));
                                intent1.PutExtra(StringTable.Get(13988), StringTable.Get(2542) + intent.GetStringExtra(StringTable.Get(786)) + StringTable.Get(14956));
                            }
                            else
                            {
                                intent1.PutExtra(StringTable.Get(13928), StringTable.Get(2542) + intent.GetStringExtra(StringTable.Get(786)) + StringTable.Get(15012));
                                intent1.PutExtra(StringTable.Get(13988), StringTable.Get(2542) + intent.GetStringExtra(StringTable.Get(786)) + StringTable.Get(15012));
                            }
                            BroadcastCompletion(intent1, 3);
                        }
                        break;
                    case string command when command == StringTable.Get(876):
                        {
                            // The broadcast action for the result differs from the command name.
                            // Receivers must listen for that action, not for the command string.
                            ApiAcquirePostRight api = new ApiAcquirePostRight(instance);
                            api.boardId = intent.GetStringExtra(StringTable.Get(722));
                            api.boardDn = intent.GetStringExtra(StringTable.Get(786));
                            api.otp = intent.GetStringExtra(StringTable.Get(740));
                            api.userName = intent.GetStringExtra(StringTable.Get(750));
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            string boardDn = intent.GetStringExtra(StringTable.Get(786));
                            Intent intent1 = new Intent(StringTable.Get(15096));
                            intent1.PutExtra(StringTable.Get(2494), api.ResultCode);
                            intent1.PutExtra(StringTable.Get(2506), api.boardId);
                            // Only code 200 sets the second message extra. The 273, 278, 274 and
                            // default branches set just the first, and 278 falls back to a fixed
                            // text when the server's message is empty.
                            switch (api.ResultCode)
                            {
                                case 200:
                                    {
                                        intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15134));
                                        intent1.PutExtra(StringTable.Get(13988), StringTable.Get(2542) + boardDn + StringTable.Get(15204));
                                        break;
                                    }

                                case 273:
                                    {
                                        intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15278) + boardDn + StringTable.Get(14634));
                                        break;
                                    }

                                case 278:
                                    {
                                        string jsonValueString = api.Result.Get(StringTable.Get(14020)).AsString();
                                        if (string.IsNullOrEmpty(jsonValueString)) jsonValueString = StringTable.Get(15358);
                                        intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15506) + jsonValueString);
                                        break;
                                    }

                                case 274:
                                    {
                                        intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15542));
                                        break;
                                    }
                                default:
                                    {
                                        intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15506) + Global.GetDefaultErrorMessage(api.ResultCode));
                                        break;
                                    }
                            }

                            BroadcastCompletion(intent1, 3);
                        }
                        break;
                    case string command when command == StringTable.Get(686):
                        {
                            // Built like the posting-right case. This switch has no 278 branch, so
                            // code 278 gets the default error message.
                            ApiAcquireOwnership api = new ApiAcquireOwnership(instance);
                            api.boardId = intent.GetStringExtra(StringTable.Get(722));
                            api.boardDn = intent.GetStringExtra(StringTable.Get(786));
                            api.otp = intent.GetStringExtra(StringTable.Get(740));
                            api.userName = intent.GetStringExtra(StringTable.Get(750));
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            string boardDn = intent.GetStringExtra(StringTable.Get(786));
                            Intent intent1 = new Intent(StringTable.Get(15614));
                            intent1.PutExtra(StringTable.Get(2494), api.ResultCode);
                            intent1.PutExtra(StringTable.Get(2506), api.boardId);
                            switch (api.ResultCode)
                            {
                                case 200:
                                    {
                                        intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15652));
                                        intent1.PutExtra(StringTable.Get(13988), StringTable.Get(2542) + boardDn + StringTable.Get(15720));
                                        break;
                                    }

                                case 273:
                                    {
                                        intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15278) + boardDn + StringTable.Get(14634));
                                        break;
                                    }

                                case 274:
                                    {
                                        intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15542));
                                        break;
                                    }
                                default:
                                    {
                                        intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15506) + Global.GetDefaultErrorMessage(api.ResultCode));
                                        break;
                                    }
                            }

                            BroadcastCompletion(intent1, 3);
                        }
                        break;
                    case string command when command == StringTable.Get(2968):
                        {
                            ApiGiveUpPostingRight api = new ApiGiveUpPostingRight(instance);
                            api.boardId = intent.GetStringExtra(StringTable.Get(722));
                            // The board name here is read from a different extra key than the
                            // other board cases use, and the success message re-reads that same
                            // key.
                            api.boardDn = intent.GetStringExtra(StringTable.Get(15792));
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            Intent intent1 = new Intent(StringTable.Get(2968));
                            intent1.PutExtra(StringTable.Get(2494), api.ResultCode);
                            intent1.PutExtra(StringTable.Get(2506), api.boardId);
                            switch (api.ResultCode)
                            {
                                // Codes 200, 273 and 274 all produce the same success-style
                                // messages. Only other codes get a default error text.
                                case 200:
                                case 273:
                                case 274:
                                    {
                                        string boardDn = intent.GetStringExtra(StringTable.Get(15792));
                                        intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15810));
                                        intent1.PutExtra(StringTable.Get(13988), StringTable.Get(2542) + boardDn + StringTable.Get(15880));
                                        break;
                                    }
                                default:
                                    {
                                        intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15506) + Global.GetDefaultErrorMessage(api.ResultCode));
                                        break;
                                    }
                            }

                            BroadcastCompletion(intent1, 3);
                        }
                        break;
                    case string command when command == StringTable.Get(11270):
                        {
                            // This command broadcasts nothing unless the stored board type
                            // actually changes.
                            ApiGetMembershipType api = new ApiGetMembershipType(instance);
                            api.boardId = intent.GetStringExtra(StringTable.Get(722));
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            if (api.ResultCode == 200)
                            {
                                string value = api.Result.Get(StringTable.Get(14)).AsString();

                                // Chain: code 200, then a converted value other than -1, then a
                                // local board whose ID is not 0, then a type that differs. For
                                // example, stored Type 1 with a server value converting to 2 is
                                // saved and broadcast with 2, while a value converting to 1 does
                                // nothing.
                                int newType = Global.ConvertToLocalBoardType(value);

                                if (newType != -1)
                                {
                                    Board board = dal.GetItem<Board>(api.boardId);

                                    if (board.ID != 0)
                                    {
                                        if (newType != board.Type)
                                        {
                                            board.Type = newType;
                                            // The new type is saved before the broadcast, so a
                                            // receiver that reloads the board sees the new type.
                                            dal.SaveItem<Board>(board);

                                            Intent localIntent = new Intent(StringTable.Get(2446));
                                            localIntent.PutExtra(StringTable.Get(2494), 200);
                                            localIntent.PutExtra(StringTable.Get(2506), api.boardId);
                                            localIntent.PutExtra(StringTable.Get(14), newType);
                                            BroadcastCompletion(localIntent, 1);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case string command when command == StringTable.Get(1448):
                        {
                            // Deleting on the server does not remove local data in this case. On
                            // code 200 only the success broadcast is sent, with 3 as its second
                            // argument.
                            ApiDeleteBoard api = new ApiDeleteBoard(instance);
                            api.boardId = intent.GetStringExtra(StringTable.Get(722));
                            api.boardDn = intent.GetStringExtra(StringTable.Get(786));
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            Intent intent1 = new Intent(StringTable.Get(14546));
                            intent1.PutExtra(StringTable.Get(2494), api.ResultCode);
                            intent1.PutExtra(StringTable.Get(2506), api.boardId);
                            switch (api.ResultCode)
                            {
                                case 200:
                                    intent1.PutExtra(StringTable.Get(13928), StringTable.Get(13940) + intent.GetStringExtra(StringTable.Get(786)) + StringTable.Get(15954));

                                    BroadcastCompletion(intent1, 3);
                                    break;

                                case 272:
                                    intent1.PutExtra(StringTable.Get(13928), StringTable.Get(15984) + intent.GetStringExtra(StringTable.Get(786)) + StringTable.Get(14634));
                                    BroadcastCompletion(intent1, 1);

                                    // After codes 272 and 273 the result is broadcast first, and
                                    // then Global re-checks the user's membership of the board.
                                    Global.CrossCheckBoardMembership(Android.App.Application.Context, api.boardId, instance);
                                    break;

                                case 273:
                                    intent1.PutExtra(StringTable.Get(13928), StringTable.Get(13940) + intent.GetStringExtra(StringTable.Get(786)) + StringTable.Get(16066));
                                    BroadcastCompletion(intent1, 1);

                                    Global.CrossCheckBoardMembership(Android.App.Application.Context, api.boardId, instance);
                                    break;
                                default:
                                    {
                                        intent1.PutExtra(StringTable.Get(13928), Global.GetDefaultErrorMessage(api.ResultCode));
                                        BroadcastCompletion(intent1, 1);
                                        break;
                                    }
                            }
                        }
                        break;
                    case string command when command == StringTable.Get(13846):
                        {
                            // One API object is reused for every user id. Only userId changes
                            // between calls, and the calls run one after another inside the
                            // 45-second limit each.
                            string boardDn = intent.GetStringExtra(StringTable.Get(786));
                            ApiRevokePostingRight api = new ApiRevokePostingRight(instance);
                            api.boardId = intent.GetStringExtra(StringTable.Get(722));
                            api.boardDn = boardDn;
                            // The comma list is split as given. For example, an empty extra yields
                            // one empty id that is still sent, while a missing extra throws and
                            // ends in the shared catch with code 0.
                            string[] userIds = intent.GetStringExtra(StringTable.Get(16106)).Split(',');
                            int successes = 0;
                            string strSuccessUserIds = string.Empty;

                            foreach (string userId in userIds)
                            {
                                api.userId = userId;
                                api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);
                                // Failed ids are not reported. For "u1,u2,u3" with u2 failing,
                                // successes becomes 2 and the success list is u1 and u3 joined by
                                // StringTable entry 1772.
                                if (api.ResultCode == 200)
                                {
                                    successes++;
                                    if (string.IsNullOrEmpty(strSuccessUserIds))
                                    {
                                        strSuccessUserIds += api.userId;
                                    }
                                    else
                                    {
                                        strSuccessUserIds += StringTable.Get(1772) + api.userId;
                                    }
                                }
                            }

                            Intent intent1 = new Intent(StringTable.Get(16124));
                            // The result code extra is fixed at 200 whatever the individual
                            // outcomes. The success count and id list carry the real result.
                            intent1.PutExtra(StringTable.Get(2494), 200);
                            intent1.PutExtra(StringTable.Get(2506), api.boardId);
                            intent1.PutExtra(StringTable.Get(16162), successes);

                            if (successes > 0)
                            {
                                intent1.PutExtra(StringTable.Get(16190), strSuccessUserIds);
                                // The message text depends on the count: one for exactly one
                                // success, another for two or more, and a third for none.
                                if (successes == 1)
                                    intent1.PutExtra(StringTable.Get(13928), boardDn + StringTable.Get(16222));
                                else
                                    intent1.PutExtra(StringTable.Get(13928), boardDn + StringTable.Get(16276));
                            }
                            else
                            {
                                intent1.PutExtra(StringTable.Get(13928), boardDn + StringTable.Get(16328));
                            }

                            BroadcastCompletion(intent1, 1);
                        }
                        break;
                    case string command when command == StringTable.Get(3644):
                        {
                            // Both old and new passwords come from intent extras and go to the
                            // server unchanged.
                            ApiResetPassword api = new ApiResetPassword(instance);
                            api.oldPassword = intent.GetStringExtra(StringTable.Get(3674));
                            api.newPassword = intent.GetStringExtra(StringTable.Get(3700));
                            api.Execute(instance.WebRequestAppService, dal, true, 45/*s*/);

                            Intent intent1 = new Intent(StringTable.Get(16394));
                            intent1.PutExtra(StringTable.Get(2494), api.ResultCode);
                            switch (api.ResultCode)
                            {
                                case 200:
                                    intent1.PutExtra(StringTable.Get(13928), StringTable.Get(16428));
                                    intent1.PutExtra(StringTable.Get(13988), StringTable.Get(16428));
                                    break;
                                // Codes 272 and 273 share one message. 274 has its own, and other
                                // codes get the default message behind a prefix.
                                case 272:
                                case 273:
                                    intent1.PutExtra(StringTable.Get(13928), StringTable.Get(16488));
                                    intent1.PutExtra(StringTable.Get(13988), StringTable.Get(16488));
                                    break;
                                case 274:
                                    intent1.PutExtra(StringTable.Get(13928), StringTable.Get(16622));
                                    intent1.PutExtra(StringTable.Get(13988), StringTable.Get(16622));
                                    break;
                                default:
                                    intent1.PutExtra(StringTable.Get(13928), StringTable.Get(16742) + Global.GetDefaultErrorMessage(api.ResultCode));
                                    intent1.PutExtra(StringTable.Get(13988), StringTable.Get(16742) + Global.GetDefaultErrorMessage(api.ResultCode));
                                    break;
                            }
                            BroadcastCompletion(intent1, 3);
                        }
                        break;
                    case string command when command == StringTable.Get(13880):
                        // The returned status code is discarded, and this command sends no
                        // broadcast.
                        DownloadProfilePicture(intent.GetStringExtra(StringTable.Get(722)));
                        break;

                    case string command when command == StringTable.Get(3156):
                        // The session is ended before the broadcast, so receivers get the fixed
                        // code 200 only after EndTheSession has returned.
                        instance.EndTheSession();
                        Intent intent2 = new Intent(StringTable.Get(3156));
                        intent2.PutExtra(StringTable.Get(2494), 200);
                        intent2.PutExtra(StringTable.Get(13928), StringTable.Get(16792));
                        intent2.PutExtra(StringTable.Get(13988), StringTable.Get(16792));
                        BroadcastCompletion(intent2, 3);
                        break;
                }
            }
            catch (Exception exc)
            {
                // A command that throws ends as failed (code 0): its state is freed and its result
                // broadcast, so a screen waiting on it does not hang.
                instance.App.ApiCustomLoginState = Global.ASCFree;
                // These six are exactly the states the commands above mark busy, and all of them
                // are reset whichever command failed. A new command that marks a state busy needs
                // its own reset here.
                instance.App.ApiLoginState = Global.ASCFree;
                instance.App.ApiRegisterState = Global.ASCFree;
                instance.App.ApiSendAccountPasswordState = Global.ASCFree;
                instance.App.ApiCreateBoardState = Global.ASCFree;
                instance.App.ApiFollowBoardState = Global.ASCFree;
                // The failure broadcast uses the command name as action and code 0. Its last
                // argument is the board id extra, which is null for commands that do not carry
                // one.
                BroadcastCompletion(ServiceCommand, 1, 0, intent.GetStringExtra(StringTable.Get(722)));
            }

            // This runs after both success and a handled exception, and clears this service's
            // request.
            instance.WebRequestAppService.WebReq = null;
            // Released after the web request is cleared. If this method returns early at the user
            // check, no lock was taken and none is released.
            ReleaseWakeLock();
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal. For example,
        /// O'Brien becomes O''Brien, and null stays null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Deletes the posts of the specified board from the local database. 
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void DeleteBoardPostsFromLocalDb(DAL dal, string boardId, string postImagesPath, string postTnImagesPath)
        {
            // Unlike the delete-posts command, this helper passes boardId as a separate query
            // argument instead of building it into the text. It is static and takes the DAL
            // explicitly, so it needs no service state.
            List<Post> posts = dal.QueryRecords<Post>(StringTable.Get(16866), boardId);
            string postImagesPath2 = Path.Combine(postImagesPath, boardId);
            string postTnImagesPath2 = Path.Combine(postTnImagesPath, boardId);

            //  Delete images of all posts.
            foreach (Post post in posts)
            {
                // The file rule matches the other post deletions: type 2 loses both files, type 3
                // only the full image.
                if (post.Type == 2 || post.Type == 3)
                {
                    string imageFilePath = Path.Combine(postImagesPath2, post.LocalImageFileName);
                    if (File.Exists(imageFilePath)) File.Delete(imageFilePath);

                    if (post.Type == 2)
                    {
                        imageFilePath = Path.Combine(postTnImagesPath2, post.LocalImageFileName);
                        if (File.Exists(imageFilePath)) File.Delete(imageFilePath);
                    }
                }
            }

            //  Delete other post data
            dal.ExecuteScalerValue<int>(StringTable.Get(16942), boardId);
            dal.ExecuteScalerValue<int>(StringTable.Get(17014), boardId);
            dal.ExecuteScalerValue<int>(StringTable.Get(17098), boardId);
        }

        /// <summary>
        /// Deletes a board and its posts from the local database. 
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void DeleteBoardFromLocalDb(DAL dal, string boardId, string boardProfileImagesPath, string boardProfileTnImagesPath, string boardPostImagesPath, string boardPostTnImagesPath)
        {
            // The first statement runs before any file or post cleanup. The post images below are
            // still found because they are queried by board id from the post rows.
            dal.ExecuteScalerValue<int>(StringTable.Get(17190), boardId);

            //  Delete Board profile image files.
            string boardProfileImages = Path.Combine(boardProfileImagesPath, boardId + StringTable.Get(13046));
            if (File.Exists(boardProfileImages)) File.Delete(boardProfileImages);
            boardProfileImages = Path.Combine(boardProfileTnImagesPath, boardId);
            if (File.Exists(boardProfileImages)) File.Delete(boardProfileImages);

            //  Delete Post images
            List<Post> posts = dal.QueryRecords<Post>(StringTable.Get(16866), boardId);
            string postImagesPath = Path.Combine(boardPostImagesPath, boardId);
            string postTnImagesPath = Path.Combine(boardPostTnImagesPath, boardId);

            //  Delete images of all posts.
            foreach (Post post in posts)
            {
                if (post.Type == 2 || post.Type == 3)
                {
                    string imageFilePath = Path.Combine(postImagesPath, post.LocalImageFileName);
                    if (File.Exists(imageFilePath)) File.Delete(imageFilePath);

                    if (post.Type == 2)
                    {
                        imageFilePath = Path.Combine(postTnImagesPath, post.LocalImageFileName);
                        if (File.Exists(imageFilePath)) File.Delete(imageFilePath);
                    }
                }
            }

            //  Delete board data.
            dal.ExecuteScalerValue<int>(StringTable.Get(16942), boardId);
            dal.ExecuteScalerValue<int>(StringTable.Get(17014), boardId);
            dal.ExecuteScalerValue<int>(StringTable.Get(17098), boardId);
            dal.ExecuteScalerValue<int>(StringTable.Get(17256), boardId);
            dal.ExecuteScalerValue<int>(StringTable.Get(17346), boardId);
            dal.ExecuteScalerValue<int>(StringTable.Get(17442), boardId);
            dal.ExecuteScalerValue<int>(StringTable.Get(17530), boardId);
            dal.ExecuteScalerValue<int>(StringTable.Get(17632), boardId);
            dal.ExecuteScalerValue<int>(StringTable.Get(17734), boardId);
        }

        /// <summary>
        /// Determines if a board picture needs to be downloaded and downloads it if so
        /// </summary>
        /// <param name="boardId"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Net.HttpStatusCode DownloadProfilePicture(string boardId)
        {
            // Returns Conflict without any network request when no details row is found, which
            // shows as ID 0, or when the access type or picture suffix is empty.
            ProfileDownloadQuickDetails downloadData = dal.QueryRecord<ProfileDownloadQuickDetails>(StringTable.Get(17840), boardId);
            if (downloadData.ID == 0 || string.IsNullOrEmpty(downloadData.AccessType) || string.IsNullOrEmpty(downloadData.PictureNameSuffix))
            {
                return System.Net.HttpStatusCode.Conflict;
            }

            string imageDownloadURL;
            // The base address depends on whether the access type equals one table entry. Both
            // forms then add the board id, a separator entry and the picture suffix.
            if (downloadData.AccessType == StringTable.Get(17984))
            {
                imageDownloadURL = StringTable.Get(17992) + boardId + StringTable.Get(306) + downloadData.PictureNameSuffix;
            }
            else
            {
                imageDownloadURL = StringTable.Get(18142) + boardId + StringTable.Get(306) + downloadData.PictureNameSuffix;
            }

            string downloadFilePath = Path.Combine(instance.SPBoardProfileImagesPath, boardId + StringTable.Get(13046));
            // The status from the download is returned unchanged. The target is the same full-size
            // profile file that DeleteBoardFromLocalDb removes, written through the service's web
            // request holder.
            return ApiBase.DownloadFile(imageDownloadURL, downloadFilePath, null, null, null, instance.WebRequestAppService, true, string.Empty);
        }
    }
}
