/*
 * Runs a background Android service that downloads post files one at a time from a first-in,
 * first-out queue of post ids. The queue is held in memory and mirrored as DownloadQueue rows.
 * OnStartCommand routes each intent to AddTask or CancelTask. AddTask starts a single worker
 * thread when none exists; that thread calls DownloadContent for the post named by
 * TaskIdInProcess, then RemoveTask pops the head and either advances TaskIdInProcess or ends the
 * service. Locker guards the queue and the two task fields, which the worker reads without it.
 * Progress and final states reach the post rows and inst.App through
 * DownloadProgressMessageHandler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Windows.Data.Json;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;

namespace SeldeMex
{
    [Service]
    public class FileSyncService : BaseStarterService
    {
        /// <summary>
        /// Database access bound to the user who was logged in when OnCreate ran.
        /// </summary>
        DAL dal;
        /// <summary>
        /// Post keys waiting for download; while ServiceThread runs, index 0 is the post the worker
        /// is handling.
        /// </summary>
        List<string> queue;

        /// <summary>
        /// Guards queue, TaskIdInProcess and IsCurrentPostInterrupted between the intent thread and
        /// the worker. It is created in OnCreate, so no task method may run before that.
        /// </summary>
        public object Locker;
        /// <summary>
        /// Key of the head post, written only under Locker by AddTask and RemoveTask.
        /// </summary>
        public string TaskIdInProcess;
        /// <summary>
        /// Set by CancelTask for the head post so a second cancel does not abort again; reset
        /// whenever a new head is chosen.
        /// </summary>
        public bool IsCurrentPostInterrupted;
        /// <summary>
        /// User id captured at creation; ThreadFunction compares it with the live login so that no
        /// work is done for a different account.
        /// </summary>
        public string UserId;

        Instance inst;

        public override void ExitService()
        {
            base.ExitService();

            // Empties the shared request slot so a later cancel finds nothing from this run to
            // abort.
            inst.WebRequestFileSync.WebReq = null;
        }

        /// <summary>
        /// Queues postId if it is absent, marks it state -5, persists a DownloadQueue row and
        /// starts the worker if it is idle. A duplicate id changes nothing but LatestStartId.
        /// </summary>
        public void AddTask(string postId, int startId)
        {
            lock (Locker)
            {
                var index = -1;
                /*For paranoia*/ //Post already in the queue?
                for (var i = 0; i < queue.Count; i++)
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

                    // The -5 mark and its notification happen under the lock, before the worker
                    // can reach the post.
                    var pDownloading = dal.GetItem<Post>(postId);
                    pDownloading.State = -5;
                    dal.SaveItem<Post>(pDownloading);
                    DownloadProgressMessageHandler(pDownloading.Key, pDownloading.BoardId, -5);

                    var pdq = new DownloadQueue()
                    {
                        Key = postId,
                    };
                    dal.SaveItem<DownloadQueue>(pdq);

                    // Only one worker exists; a running worker reaches this post later through
                    // RemoveTask. When starting fresh the head is queue[0], which is this post if
                    // the queue was empty.
                    if(ServiceThread== null)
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
        /// Called by the worker after each post. Drops the finished head and its DownloadQueue row,
        /// then returns true with the next head set, or false after ExitService when nothing
        /// remains, which ends the loop in ThreadFunction. For example, with [A, B] it removes A,
        /// sets B and returns true; the next call removes B and returns false.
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
                    dal.ExecuteScalerValue<int>(Constant.DELQUEUEDFILE_BYID, qPostId);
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
        /// A running head post cannot be removed here because the worker still holds it; it is only
        /// flagged and its request aborted, and RemoveTask drops it once DownloadContent returns.
        /// Any other queued post is removed at once and marked -1. A post that is not queued is
        /// still marked -1.
        /// </summary>
        public void CancelTask(string postId, int startId)
        {
            lock (Locker)
            {
                int index = -1;
                /*For paranoia*/ //Post already in the queue?
                for (var i = 0; i < queue.Count; i++)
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
                            // Abort runs off the lock on a pool thread so the caller does not
                            // block. The guard makes the abort run only once per post. The request
                            // is taken now, so a late abort cannot reach the next post's.
                            var webReq = inst.WebRequestFileSync.WebReq;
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
                        DownloadProgressMessageHandler(p.Key, p.BoardId, -1);

                        dal.ExecuteScalerValue<int>(Constant.DELQUEUEDFILE_BYID, postId);
                    }
                }
                else
                {
                    var p = dal.GetItem<Post>(postId);
                    p.State = -1;
                    dal.SaveItem<Post>(p);
                    DownloadProgressMessageHandler(p.Key, p.BoardId, -1);
                }

                //If there are no more tasks to execute, stop the service
                if (queue.Count == 0)
                {
                    // A flagged running post keeps the count at one or more, so only a removal or
                    // an already empty queue gets here.
                    ExitService();
                }

                LatestStartId = startId;
            }
        }

        /// <summary>
        /// Worker loop: handles the current head, then asks RemoveTask for the next one until it
        /// returns false. The return value of DownloadContent is not used; outcomes live in the
        /// post state.
        /// </summary>
        public void ThreadFunction()
        {
            do
            {
                // If the login changed since OnCreate, the post is not downloaded; a
                // download-direction post is marked -1 instead, with no progress report.
                if (UserId == inst.LoggedInUserId)
                {
                    if (!string.IsNullOrEmpty(TaskIdInProcess))
                    {
                        var pDownloading = dal.GetItem<Post>(TaskIdInProcess);
                        // An ID of 0 is taken as no stored post; only Direction 1 posts are
                        // downloaded.
                        if (pDownloading.ID != 0)
                        {
                            if (pDownloading.Direction == 1)
                            {
                                DownloadContent(pDownloading);
                            }
                        }
                    }
                }
                else
                {
                    var pDownloading = dal.GetItem<Post>(TaskIdInProcess);

                    if (pDownloading.ID != 0)
                    {
                        if (pDownloading.Direction == 1)
                        {
                            pDownloading.State = -1;
                            dal.SaveItem<Post>(pDownloading);
                        }
                    }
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

        private const string TaskCmd = StarterService.ServiceCmdKey;
        private const string CmdAdd = "downloadmedia";
        private const string CmdCancel = "cancel";

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // An unknown or absent command queues nothing and still returns NotSticky.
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
        /// Clamps to 99, so 100 becomes 99, while negative state codes such as -4 pass through
        /// unchanged. The value is mirrored into inst.BeingDownloadedState only while this post is
        /// the one DownloadContent marked as downloading.
        /// </summary>
        public void DownloadProgressMessageHandler(string postId, string boardId, int percentageCompleted)
        {
            //Post cannot be shown at 100% until it's written to the local storage and marked successful
            if (percentageCompleted > 99)
            {
                percentageCompleted = 99;
            }

            if (inst.BeingDownloadedPostId == postId)
            {
                inst.BeingDownloadedState = percentageCompleted;
            }

            //Call the app function
            inst.App.UpdatePostProgress(postId, boardId, percentageCompleted);
        }


        /// <summary>
        /// Marks the post -4, then downloads post.Content into the board's image folder, passing
        /// the checksum stored in PostFields (empty when there is no row). Afterwards it sets -2 on
        /// 200 or 416 and -1 otherwise. Returns true on every path.
        /// </summary>
        bool DownloadContent(Post post)
        {
            post.State = -4;
            dal.SaveItem<Post>(post);
            DownloadProgressMessageHandler(post.Key, post.BoardId, -4);

            var targetPath = System.IO.Path.Combine(
                inst.SPBoardPostImagesPath,
                post.BoardId,
                post.LocalImageFileName);

            // Lets the progress handler mirror percentages into inst while the blocking download
            // runs; cleared right after it.
            inst.BeingDownloadedPostId = post.Key;
            inst.BeingDownloadedState = -4;

            var checksum = string.Empty;
            var pf = dal.GetItem<PostFields>(post.Key);
            if (pf.ID != 0)
                checksum = pf.FileChecksum;

            // CancelTask's abort targets the request held in inst.WebRequestFileSync, the same
            // object passed here.
            var code = ApiBase.DownloadFile(post.Content,
                                            targetPath,
                                            post.Key,
                                            post.BoardId,
                                            new UploadProgressMessageHandler(DownloadProgressMessageHandler),
                                            inst.WebRequestFileSync,
                                            true,
                                            checksum);

            inst.BeingDownloadedPostId = string.Empty;

            if (code == HttpStatusCode.OK)
            {
                //Create thumbnail/get duration
                try
                {
                    // Type 2 gets a JPEG thumbnail at quality 80 under the thumbnails path, with
                    // the same board folder and file name. For type 3, .mp3 files get their
                    // duration read into post.AudioDurationInMs, which is saved with the state
                    // below.
                    if (post.Type == 2)
                    {
                        Bitmap loadedImage = Imaging.DecodeBitmap(targetPath);

                        if (loadedImage != null)
                        {
                            Imaging.CompressBitmapToFileEx(loadedImage,
                                                           System.IO.Path.Combine(
                                                                inst.SPBoardPostImagesThumbnailsPath,
                                                                post.BoardId,
                                                                post.LocalImageFileName),
                                                            global::Android.Graphics.Bitmap.CompressFormat.Jpeg,
                                                            80);
                            loadedImage.Dispose();
                        }
                    }
                    else if (post.Type == 3)
                    {
                        if (post.FileExtension.ToLower() == ".mp3")
                        {
                            try
                            {
                                using (var player = new MediaPlayer())
                                {

                                    player.SetDataSource(targetPath);
                                    player.Prepare();
                                    post.AudioDurationInMs = player.Duration;
                                }

                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Reached even when thumbnail or duration work failed, so the download itself
                // still counts as done.
                post.State = -2;
                dal.SaveItem<Post>(post);
                DownloadProgressMessageHandler(post.Key, post.BoardId, -2);
            }
            else if (code == HttpStatusCode.RequestedRangeNotSatisfiable)
            {
                //Mostly the post is already downloaded
                post.State = -2;
                dal.SaveItem<Post>(post);
                DownloadProgressMessageHandler(post.Key, post.BoardId, -2);
            }
            else
            {
                // Any other code marks -1, the same state that CancelTask sets.
                post.State = -1;
                dal.SaveItem<Post>(post);
                DownloadProgressMessageHandler(post.Key, post.BoardId, -1);
            }

            return true;
        }

        /// <summary>
        /// Returns the file's SHA-256 hash as uppercase hex, two digits per byte, so 64 characters;
        /// a byte of 10 gives "0A". Returns an empty string if the file cannot be opened or read,
        /// and PostServiceEx then sends no checksum.
        /// </summary>
        public static string GetFileChecksum(string filePath)
        {
            string checksum = string.Empty;
            FileStream fs = null;

            try
            {
                fs = new FileStream(filePath, FileMode.Open);
                fs.Position = 0;

                var sha256 = SHA256.Create();
                foreach (var b in sha256.ComputeHash(fs))
                    checksum += string.Format("{0:X2}", b);

            }
            catch (Exception)
            {
            }

            // Closed outside the try, so a hash failure after opening still releases the file.
            if (fs != null)
                fs.Close();

            return checksum;
        }
    }
}
