/*
 * Follows a board through the "followBoard" call and, on a 200 response, updates the local Board
 * record from the reply. On200Ok loads the board, fills its fields, and flags it for sync when the
 * reply cannot be parsed or lacks key values. It also queues a profile picture refresh when a
 * non-zero update token arrives, and starts a download of the posts listed in "infos". The board
 * is saved last, so every change above, including the sync flag, goes out in one write.
 */
using System;
using Microsoft.WindowsAzure.MobileServices;

namespace SeldeMex
{
    /// <summary>
    /// Follow the board 
    /// </summary>
    public class ApiFollowBoard : ApiBase
    {
        public string boardId;        
        public string dn;
        private Instance inst;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ApiFollowBoard(Instance inst)
            : base(inst)
        {
            ApiName = "followBoard"; this.inst = inst;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Windows.Data.Json.JsonObject GetJsonInput()
        {
            var jsonObj = new Windows.Data.Json.JsonObject();
            jsonObj.Add("boardId", Windows.Data.Json.JsonValue.CreateStringValue(boardId));
            jsonObj.Add("dn", Windows.Data.Json.JsonValue.CreateStringValue(dn));
            return jsonObj;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            Board board = dal.GetItem<Board>(boardId);
            // Type is set to 3 and Key is set to boardId, so the saved record is keyed by the
            // followed board.
            board.Type = 3;
            board.Key = boardId;
            board.Dn = dn;
            // Any exception in this block, such as an unparseable "ct" date, stops the remaining
            // assignments and marks the board for sync instead of failing the call. Fields
            // assigned before the exception keep their new values.
            try
            {                
                board.Profile = Result.Get("profile").AsString();
                board.SubscriberCountText = Result.Get("sub").AsString();
                board.ProfileUpdatedAt = Result.Get("profileUpdatedAt").AsString();
                board.ThumbPicUpdateToken = Result.Get("thumbPicUpdateToken").AsString();
                board.AccessType = Result.Get("access").AsString();
                board.Subscription = Result.Get(GbObfuscated.IOC.D0B.D0A[0x68E]).AsString();
                board.PictureNameSuffix = Result.Get("picNameSuffix").AsString();
                board.StorageNameSuffix = Result.Get("storageNameSuffix").AsString();
                // The creation time is parsed from its string form and converted to UTC before it
                // is stored.
                board.CreationTime = DateTime.Parse(Result.Get("ct").AsString()).ToUniversalTime();
            }
            catch(Exception)
            {
                board.IsMarkedToSync = true;
            }

            // Even without an exception, a missing profile or picture suffix marks the board for a
            // later sync.
            if (String.IsNullOrEmpty(board.Profile) || String.IsNullOrEmpty(board.PictureNameSuffix))
            {
                board.IsMarkedToSync = true;
            }

            // An empty token or "0" means there is no picture change. Otherwise a ProfilePicUpdate
            // keyed by the board is saved, and the sync service gets an "updateDisk" command for
            // this board.
            if (!String.IsNullOrEmpty(board.ThumbPicUpdateToken) && board.ThumbPicUpdateToken != "0")
            {
                ProfilePicUpdate profilePicUpdate = new ProfilePicUpdate();
                profilePicUpdate.Key = boardId;
                dal.SaveItem<ProfilePicUpdate>(profilePicUpdate);

                var syncIntent = new Android.Content.Intent(Android.App.Application.Context, inst.TypeSyncService);
                syncIntent.PutExtra(StarterService.ServiceCmdKey, "updateDisk");
                syncIntent.PutExtra("boardId", boardId);
                inst.InitService(syncIntent);
            }

            var postInfoArray = Result.Get("infos").AsArray();
            if (postInfoArray != null)
            {
                string postIds = String.Empty;
                // Post IDs are joined with commas in reverse array order, so ["p1","p2","p3"]
                // gives "p3,p2,p1".
                for (int i = postInfoArray.Count - 1; i >= 0; i--)
                {                    
                    if (String.IsNullOrEmpty(postIds))
                    {
                        postIds = postIds + postInfoArray[i].AsString();
                    }
                    else
                    {
                        postIds = postIds + "," + postInfoArray[i].AsString();
                    }                    
                }

                // This starts even for an empty array, with an empty id list.
                var downloadPostIntent = new Android.Content.Intent(Android.App.Application.Context, inst.TypeSyncService);
                downloadPostIntent.PutExtra(StarterService.ServiceCmdKey, "syncLatestPosts");
                downloadPostIntent.PutExtra("boardId", boardId);
                downloadPostIntent.PutExtra("latestPostIds", postIds);
                inst.InitService(downloadPostIntent);
            }

            dal.SaveItem<Board>(board);

            return 200;
        }
    }
}
