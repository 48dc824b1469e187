/*
 * Runs a background Android service that uploads locally created posts one at a time, using an
 * in-memory first-in, first-out queue of post keys mirrored as PostQueue rows. Queueing,
 * cancelling, the single worker thread and the RemoveTask hand-off follow the same pattern as
 * FileSyncService, with inst.WebRequestPostService as the abortable request. ProcessPost sends
 * text straight to PostMessage. For pictures and files it first gets a blob URL with an access
 * signature, uploads the local file there and stores the URL in post.Content, then calls
 * PostMessage. PostMessage saves the server's id and the file checksum, which FileSyncService
 * later passes to its downloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Microsoft.WindowsAzure.MobileServices;
using Windows.Data.Json;
using System.Threading.Tasks;

namespace SeldeMex
{
    [Service]
    public class PostServiceEx : BaseStarterService
    {
        /// <summary>
        /// Database access tied to the user who was logged in when OnCreate ran.
        /// </summary>
        DAL dal;
        /// <summary>
        /// Post keys waiting for upload; index 0 is the post the worker is on while ServiceThread
        /// runs.
        /// </summary>
        List<string> queue;

        /// <summary>
        /// Guards queue, TaskIdInProcess and IsCurrentPostInterrupted between intent handling and
        /// the worker; created in OnCreate, before any task call.
        /// </summary>
        public object Locker;
        public string TaskIdInProcess;
        /// <summary>
        /// Read by ProcessPost after each blocking call, so a cancel set here stops the post at its
        /// next check.
        /// </summary>
        public bool IsCurrentPostInterrupted;
        /// <summary>
        /// Snapshot of the login at creation; ProcessPost and ThreadFunction compare it with the
        /// live value.
        /// </summary>
        public string UserId;

        Instance inst;

        public override void ExitService()
        {
            base.ExitService();

            //Reset
            inst.WebRequestPostService.WebReq = null;
        }

        /// <summary>
        /// Queues postId unless it is already present, marks it -5, saves a PostQueue row and
        /// starts the worker if none runs. A duplicate only updates LatestStartId.
        /// </summary>
        public void AddTask(string postId, int startId)
        {
            lock (Locker)
            {
                int index = -1;
                /*For paranoia*/ //Post already in the queue?
                for (int i = 0; i < queue.Count; i++)
                {
                    if (queue[i] == postId)
                    {
                        index = i;
                        break;
                    }
                }
                if (index == -1)
                {
                    queue.Add(postId);

                    var pPosting = dal.GetItem<Post>(postId);
                    pPosting.State = -5;
                    dal.SaveItem<Post>(pPosting);
                    UploadProgressMessageHandler(pPosting.Key, pPosting.BoardId, -5);

                    var pq = new PostQueue()
                    {
                        Key = postId
                    };
                    dal.SaveItem<PostQueue>(pq);

                    // A running worker reaches this post later through RemoveTask; a new worker
                    // starts at queue[0].
                    if (ServiceThread == null)
                    {
                        AcquireWakeLock();
                        TaskIdInProcess = queue[0];
                        IsCurrentPostInterrupted = false;
                        ServiceThread = new Thread(ThreadFunction);
                        ServiceThread.Start();
                    }

                }

                LatestStartId = startId;
            }
        }

        /// <summary>
        /// Worker's hand-off after each post: removes the head and its PostQueue row, then either
        /// sets the next head and returns true, or calls ExitService and returns false when the
        /// queue is empty.
        /// </summary>
        public bool RemoveTask()
        {
            bool ret = true;

            lock (Locker)
            {
                if (queue.Count > 0)
                {
                    var qPostId = queue[0];
                    queue.RemoveAt(0);
                    dal.ExecuteScalerValue<int>(Constant.DELQUEUEDPOST_BYID, qPostId);
                }

                if (queue.Count == 0)
                {
                    ret = false;
                    ExitService();
                    return ret;
                }

                TaskIdInProcess = queue[0];
                IsCurrentPostInterrupted = false;
            }
            return ret;
        }

        /// <summary>
        /// The head post being uploaded stays queued and is only flagged and aborted, because the
        /// worker still holds it; RemoveTask drops it later. Other queued posts are removed now and
        /// marked -1, and unqueued posts are marked -1 too.
        /// </summary>
        public void CancelTask(string postId, int startId)
        {
            lock (Locker)
            {
                int index = -1;
                /*For paranoia*/ //Post already in the queue?
                for (int i = 0; i < queue.Count; i++)
                {
                    if (queue[i] == postId)
                    {
                        index = i;
                        break;
                    }
                }

                if (index > -1)
                {
                    //Which post? The one that's in process?
                    if (index == 0 && ServiceThread != null)
                    {
                        //Interrupt..

                        if (!IsCurrentPostInterrupted)
                        {
                            // Aborting the shared request makes the blocking upload or API call
                            // return early on the worker thread. The request is taken now, so a
                            // late abort cannot reach the next post's.
                            var webReq = inst.WebRequestPostService.WebReq;
                            Task.Run(() =>
                            {
                                try
                                {
                                    if (webReq != null)
                                    {
                                        webReq.Abort();
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            });
                        }

                        IsCurrentPostInterrupted = true;
                    }
                    else
                    {
                        //Remove it from the queue
                        queue.RemoveAt(index);

                        //Update its post state==>cancelled
                        var p = dal.GetItem<Post>(postId);
                        p.State = -1;
                        dal.SaveItem<Post>(p);
                        UploadProgressMessageHandler(p.Key, p.BoardId, -1);

                        dal.ExecuteScalerValue<int>(Constant.DELQUEUEDPOST_BYID, postId);
                    }
                }
                else
                {
                    var p = dal.GetItem<Post>(postId);
                    p.State = -1;
                    dal.SaveItem<Post>(p);
                    UploadProgressMessageHandler(p.Key, p.BoardId, -1);
                }

                //If there are no more tasks to execute, stop the service
                if (queue.Count == 0)
                {
                    // Cannot fire after flagging the running post, since that post is still
                    // counted.
                    ExitService();
                }

                LatestStartId = startId;
            }
        }

        /// <summary>
        /// Worker loop that handles the current head, then calls RemoveTask until it returns false;
        /// ProcessPost's result is not used.
        /// </summary>
        public void ThreadFunction()
        {
            do
            {
                if (UserId == inst.LoggedInUserId)
                {
                    if (!string.IsNullOrEmpty(TaskIdInProcess))
                    {
                        var p = dal.GetItem<Post>(TaskIdInProcess);
                        // Only Direction 2 posts are uploaded; any other direction is marked -1
                        // and saved without a progress report.
                        if (p.Direction == 2)
                        {
                            ProcessPost(p);
                        }
                        else
                        {
                            p.State = -1;
                            dal.SaveItem<Post>(p);
                        }
                    }
                }
                else
                {
                    //When the service is running, it is not suppose to be changed
                    var p = dal.GetItem<Post>(TaskIdInProcess);
                    // Marked -1 and saved without a progress report.
                    p.State = -1;
                    dal.SaveItem<Post>(p);
                }
            }
            while (RemoveTask());
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // Get our singleton instance.
            var app = (MainApplication)Application;
            inst = app.CoreINST;

            Locker = new object();
            queue = new List<string>();

            dal = new DAL(inst.LoggedInUserId, inst.DbLock);

            UserId = inst.LoggedInUserId;
        }

        private const string TaskCmd = "cmd";
        private const string CmdAdd = "run";
        private const string CmdCancel = "cancel";

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // An unknown or absent command does nothing but still returns NotSticky.
            string cmd = intent.GetStringExtra(TaskCmd);
            string postId = intent.GetStringExtra(Wifi.ExtraMessage);

            if (cmd == CmdAdd)
            {
                //Add request to the queue..
                AddTask(postId, startId);
            }
            else if (cmd == CmdCancel)
            {
                CancelTask(postId, startId);
            }

            //Do not set this to sticky, 22Jul2018
            //Setting to sticky causes problems when the parent activity and/or the app process are killed. 
            //The service intent will be restarting over and over with same argmuments, causing all types of issues. 
            return StartCommandResult.NotSticky;
        }

        /// <summary>
        /// Returns false at once for a post with ID 0. Otherwise it marks the post -4 and runs the
        /// path for its type. A type other than 1, 2 or 3 leaves the post at -4 and returns false.
        /// </summary>
        public bool ProcessPost(Post post)
        {
            if (post.ID == 0)
                return false;

            post.State = -4;
            dal.SaveItem<Post>(post);
            UploadProgressMessageHandler(post.Key, post.BoardId, -4);


            var success = false;
            switch (post.Type)
            {
                case 1:
                    //text
                    success = PostMessage(post);
                    break;
                case 2:
                    //picture
                    if (string.IsNullOrEmpty(post.Content))
                    {
                        // Empty Content means the file is not uploaded yet. The init call gets a
                        // block blob URL and shared access signature for a file id built from UTC
                        // time: two-digit year, month, day, hour, minute, second and six
                        // fractional digits, 18 characters in all.
                        ApiInitImageMessage api = new ApiInitImageMessage(inst);
                        api.boardId = post.BoardId;
                        api.right = Global.ConvertToServerBoardType(post.BoardType);
                        api.fileId = DateTime.UtcNow.ToString("yyMMddHHmmssffffff");

                        api.Execute(inst.WebRequestPostService, dal, true, 45);
                        // Checked after each blocking call: a login change or a cancel from
                        // CancelTask ends the post with code 1003, so nothing is posted under
                        // another account or after a cancel.
                        if (UserId == inst.LoggedInUserId && !IsCurrentPostInterrupted)
                        {
                            if (api.ResultCode == 200)
                            {
                                // The upload URL is the blob URL joined to the signature with "?";
                                // the content type is "img/" plus the lowercased extension from
                                // the local file name.
                                if (UploadMessageFile(post.Key, post.BoardId,
                                    api.Result.Get("blockBlobUrl").AsString() + "?" + api.Result.Get("sharedAccessSignature").AsString(),
                                    System.IO.Path.Combine(inst.SPBoardPostImagesPath, post.BoardId, post.LocalImageFileName),
                                    "img/" + FileSystem.GetFileExtension(post.LocalImageFileName).ToLower()
                                    ))
                                {
                                    if (UserId == inst.LoggedInUserId && !IsCurrentPostInterrupted)
                                    {
                                        // Only the blob URL is kept, without the signature. Saving
                                        // it before PostMessage means a retry of this post finds
                                        // Content set and goes straight to PostMessage.
                                        post.Content = api.Result.Get("blockBlobUrl").AsString();
                                        dal.SaveItem<Post>(post);
                                        success = PostMessage(post);
                                    }
                                    else
                                    {
                                        HandleFailure(post, 1003);
                                    }
                                }
                                else
                                {
                                    // 1002 is used only when the blob upload itself fails.
                                    HandleFailure(post, 1002);
                                }
                            }
                            else
                            {
                                // A non-200 init result is stored as the error code as it is.
                                HandleFailure(post, api.ResultCode);
                            }
                        }
                        else
                        {
                            HandleFailure(post, 1003);
                        }
                    }
                    else
                    {
                        // Content is already set, as after an earlier upload, so only the message
                        // is sent.
                        success = PostMessage(post);
                    }
                    break;
                case 3:
                    //file
                    if (string.IsNullOrEmpty(post.Content))
                    {
                        // Same flow as pictures, but the upload uses the fixed content type
                        // "doc/".
                        ApiInitImageMessage api = new ApiInitImageMessage(inst);
                        api.boardId = post.BoardId;
                        api.right = Global.ConvertToServerBoardType(post.BoardType);
                        api.fileId = DateTime.UtcNow.ToString("yyMMddHHmmssffffff");

                        api.Execute(inst.WebRequestPostService, dal, true, 45);
                        if (UserId == inst.LoggedInUserId && !IsCurrentPostInterrupted)
                        {
                            if (api.ResultCode == 200)
                            {
                                if (UploadMessageFile(post.Key, post.BoardId,
                                    api.Result.Get("blockBlobUrl").AsString() + "?" + api.Result.Get("sharedAccessSignature").AsString(),
                                    System.IO.Path.Combine(inst.SPBoardPostImagesPath, post.BoardId, post.LocalImageFileName),
                                    "doc/"
                                    ))
                                {
                                    if (UserId == inst.LoggedInUserId && !IsCurrentPostInterrupted)
                                    {
                                        post.Content = api.Result.Get("blockBlobUrl").AsString();
                                        dal.SaveItem<Post>(post);
                                        success = PostMessage(post);
                                    }
                                    else
                                    {
                                        HandleFailure(post, 1003);
                                    }
                                }
                                else
                                {
                                    HandleFailure(post, 1002);
                                }
                            }
                            else
                            {
                                HandleFailure(post, api.ResultCode);
                            }
                        }
                        else
                        {
                            HandleFailure(post, 1003);
                        }
                    }
                    else
                    {
                        success = PostMessage(post);
                    }
                    break;
            }

            return success;
        }

        /// <summary>
        /// Records a failure on the passed-in object: RetryCount goes up by one, the code goes into
        /// LastErrorCode, and state -1 is saved and reported. For example, a post at RetryCount 2
        /// whose upload fails ends at 3 with code 1002.
        /// </summary>
        public void HandleFailure(Post post, int errorCode)
        {
            post.RetryCount++;
            post.LastErrorCode = errorCode;
            post.State = -1;
            dal.SaveItem<Post>(post);
            UploadProgressMessageHandler(post.Key, post.BoardId, -1);
        }

        /// <summary>
        /// Sends the message for a post whose file, if any, is already in blob storage. It then
        /// re-reads the stored post and saves the server's answer onto that row, not onto the
        /// passed-in object.
        /// </summary>
        public bool PostMessage(Post post)
        {
            string checksumLocal = string.Empty;

            ApiPostMessage api = new ApiPostMessage(inst);

            api.boardId = post.BoardId;
            api.right = Global.ConvertToServerBoardType(post.BoardType);
            switch (post.Type)
            {
                case 1: //Text
                    // Text with encoding "base64" is sent as the Base64 of its UTF-8 bytes, so
                    // "hi" becomes "aGk="; with no encoding it is sent as it is. Any other
                    // encoding leaves msgText unset.
                    if (post.ContentEncoding == "base64")
                    {
                        //Decode, encode
                        api.msgText = Convert.ToBase64String(Encoding.UTF8.GetBytes(post.Content));
                    }
                    else if (string.IsNullOrEmpty(post.ContentEncoding))
                    {
                        api.msgText = post.Content;
                    }
                    break;
                case 2: //jpg
                    checksumLocal = FileSyncService.GetFileChecksum(
                        System.IO.Path.Combine(
                             inst.SPBoardPostImagesPath,
                             post.BoardId,
                             post.LocalImageFileName));
                    // An empty checksum, as when the local file cannot be read, is not sent.
                    if (!string.IsNullOrEmpty(checksumLocal))
                        api.fileChksm = checksumLocal;

                    api.msgUrl = post.Content;
                    break;
                case 3: //doc
                    checksumLocal = FileSyncService.GetFileChecksum(
                        System.IO.Path.Combine(
                             inst.SPBoardPostImagesPath, 
                             post.BoardId, 
                             post.LocalImageFileName));
                    if(!string.IsNullOrEmpty(checksumLocal))
                        api.fileChksm = checksumLocal;

                    api.docUrl = post.Content;
                    break;
            }

            api.ce = post.ContentEncoding;
            api.fSize = post.FileSizeText;
            // api.dn comes from the GETMAXDOCIDACTIVETODO_BYBOARDID query for this board.
            api.dn = dal.ExecuteScalerValue<string>(Constant.GETMAXDOCIDACTIVETODO_BYBOARDID, api.boardId);

            api.Execute(inst.WebRequestPostService, dal, true, 45);

            var resultCode = api.ResultCode;

            Post post2Save;
            if (resultCode == 200)
            {
                //Original post!
                var post4Success = dal.GetItem<Post>(post.Key);
                // Re-read by the local key; an ID of 0 means there is no stored row, and nothing
                // is saved or reported.
                if (post4Success.ID > 0)
                {
                    post4Success.State = -2;
                    // Key becomes the server's id, so later lookups, including PostFields below,
                    // use that id. PostedAt is parsed from the server's time and converted to UTC.
                    post4Success.Key = api.Result.Get("id").AsString();
                    post4Success.PostedByUser = api.Result.Get("by").AsString();
                    post4Success.PostedAt = DateTime.Parse(api.Result.Get("msgtime").AsString()).ToUniversalTime();
                    // Counts from the passed-in post, so a post with RetryCount 1 is saved with 2
                    // on success.
                    post4Success.RetryCount = post.RetryCount + 1;

                    if (!string.IsNullOrEmpty(checksumLocal))
                    {
                        // An ID of 0 means no PostFields row exists for the new key, so a new row
                        // is keyed to it and its board. FileSyncService reads this checksum by the
                        // same key before downloading.
                        var postFields = dal.GetItem<PostFields>(post4Success.Key);
                        if (postFields.ID == 0)
                        {
                            postFields.Key = post4Success.Key;
                            postFields.BoardId = post4Success.BoardId;
                        }
                        postFields.FileChecksum = checksumLocal;

                        dal.SaveItem<PostFields>(postFields);
                    }

                    if (dal.SaveItem<Post>(post4Success) > 0)
                    {
                        Global.UpdateBoardPostSummary(api.boardId, dal);
                        // Reported under the key that was passed in, not the new server id, with
                        // state -2.
                        UploadProgressMessageHandler(post.Key, post.BoardId, post4Success.State);
                    }
                }
            }
            else
            {
                // On any other result the stored row gets state -1, the server's code and one more
                // retry.
                post2Save = dal.GetItem<Post>(post.Key);
                if (post2Save.ID > 0)
                {
                    post2Save.State = -1;
                    post2Save.LastErrorCode = api.ResultCode;
                    post2Save.RetryCount = post.RetryCount + 1;

                    if (dal.SaveItem<Post>(post2Save) > 0)
                    {
                        UploadProgressMessageHandler(post.Key, post.BoardId, post2Save.State);
                    }
                }
            }

            if (api.ResultCode == 200)
            {
                Global.UpdateBoardPostSummary(api.boardId, dal);
            }

            // The server's acceptance is the outcome; the passed-in object keeps State -4.
            return resultCode == 200;
        }

        /// <summary>
        /// Uploads the local file to the signed blob URL through ApiBase.UploadBlockBlob, using the
        /// temp storage path, and returns its result. Setting BeingUploadedPostId first lets the
        /// progress handler mirror percentages into inst.BeingUploadedState during the upload; it
        /// is cleared afterwards, whatever the result.
        /// </summary>
        public bool UploadMessageFile(string postId, string boardId, string url, string localImgPath, string contentType)
        {
            inst.BeingUploadedPostId = postId;
            inst.BeingUploadedState = -4;

            var code = ApiBase.UploadBlockBlob(inst.SPTempStoragePath,
                                               contentType,
                                               url, localImgPath, postId, boardId,
                                               new UploadProgressMessageHandler(UploadProgressMessageHandler),
                                               inst.WebRequestPostService,
                                               true);

            inst.BeingUploadedPostId = string.Empty;

            return code;
        }

        /// <summary>
        /// Passed to UploadBlockBlob as its progress callback and also called directly for state
        /// changes. Values above 99 become 99, so 100 turns into 99, while -5, -4, -2 and -1 pass
        /// through unchanged. The value is mirrored into inst only for the post currently being
        /// uploaded.
        /// </summary>
        public void UploadProgressMessageHandler(string postId, string boardId, int percentageCompleted)
        {
            //Post cannot be shown at 100% until it's written to the local storage and marked successful
            if (percentageCompleted > 99)
            {
                percentageCompleted = 99;
            }

            if (inst.BeingUploadedPostId == postId)
            {
                inst.BeingUploadedState = percentageCompleted;
            }

            //Call the app function
            inst.App.UpdatePostProgress(postId, boardId, percentageCompleted);
        }
    }
}
