/*
 * Synchronises the profiles of boards already stored locally. The caller fills boards with each
 * board's key and its v value, and GetJsonInput sends that list. On200Ok walks the returned array.
 * It marks deleted boards as not found and broadcasts that, or copies new profile fields when the
 * server flags them as updated. Each processed local board is then saved with IsMarkedToSync
 * cleared, which undoes the flag that ApiGetMyBoards sets. A 274 reply instead runs a statement
 * for each requested key.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Support.V4.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Views;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Windows.Data.Json;
using Microsoft.WindowsAzure.MobileServices;
using static Android.Views.View;

namespace SeldeMex
{
    public class ApiGetMyBoardProfiles : ApiBase
    {
        /// <summary>
        /// Must be non-null before GetJsonInput or On274Conflict run, since both iterate it
        /// directly.
        /// </summary>
        public List<BoardUpdateDetail> boards; 

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGetMyBoardProfiles(Instance inst) : base(inst)
        {
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0xC53]; //GetMyBoardProfiles";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            JsonObject jsonInput = new JsonObject();
            JsonArray jBoards = new JsonArray();
            // One object per board, holding its Key and its v value, so the server can compare
            // them against what this device holds.
            foreach (var b in boards)
            {
                JsonObject o = new JsonObject();
                o.Add(GbObfuscated.IOC.D0B.D0A[0xC6C], JsonValue.CreateStringValue(b.Key)); //BoardId
                o.Add(GbObfuscated.IOC.D0B.D0A[0xC76], JsonValue.CreateStringValue(b.v)); //ProfileUpdatedAt
                jBoards.Add(o);
            }
            jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0xC82], jBoards); //Boards
            return jsonInput;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On274Conflict(DAL dal)
        {
            //Almost all items are updated, except some, who did not return current version.
            //To avoid another round trip to server, we delete all items locally.
            //Next time sync is run, actual full data will be detected and fetched from the
            //server
            foreach(var b in boards)
            {
                // Runs for every board in the request, not only the stale ones, with the board key
                // as the statement's single parameter.
                dal.Execute(GbObfuscated.IOC.D0B.D0A[0xC9E], b.Key);
            }
            return 274;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            try
            {
                var jsonA = this.Result.AsArray();
                var count = jsonA.Count;
                for (int i = 0; i < count; i++)
                {
                    string key = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0xC9F]).AsString(); //"BoardId").AsString();
                   
                    var item = dal.GetItem<Board>(key);
                    // Entries for boards not in the local database (ID 0) are skipped entirely, so
                    // no board is created here.
                    if (item.ID != 0)
                    {
                        var profileDeleted = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0xCA5]).AsBool(); //"ProfileDeleted").AsBool();
                        // AsBool yields a nullable value, and only an explicit true counts. A
                        // missing flag falls through to the update check.
                        if (profileDeleted != null && (bool)profileDeleted == true)
                        {
                            item.Type = (int)BoardTypes.NotFound;

                            //inform UI so not yet loaded objects can be set accordingly
                            Intent i1 = new Intent(GbObfuscated.IOC.D0B.D0A[0x7E9]); //"TransBoardProfileFragment");
                            i1.PutExtra(GbObfuscated.IOC.D0B.D0A[0x819], (int)NotifyTypeValues.BoardDeleted); //NotifyType", (int)NotifyTypeValues.BoardDeleted);
                            i1.PutExtra(GbObfuscated.IOC.D0B.D0A[0x82D], key);
                            // SendBroadcastSync delivers to registered receivers before returning,
                            // so the UI learns of the deletion before the record is saved below.
                            LocalBroadcastManager.GetInstance(Android.App.Application.Context).SendBroadcastSync(i1);
                        }
                        else
                        {
                            var updated = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x145]).AsBool(); //"Updated").AsBool();
                            // When the flag is absent or false, the stored profile is left as is,
                            // but the record is still saved with IsMarkedToSync cleared.
                            if (updated != null && (bool)updated == true)
                            {
                                item.Profile = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x2B8]).AsString(); //"Profile").AsString();
                                item.ProfileUpdatedAt = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0xC76]).AsString(); //"ProfileUpdatedAt").AsString();
                                // A creation time that fails to parse throws, which ends the whole
                                // loop in the catch below. Boards saved earlier in the loop stay
                                // saved.
                                item.CreationTime = DateTime.Parse(jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x39A]).AsString()).ToUniversalTime(); //"CreationTime").AsString()).ToUniversalTime();
                                item.SubscriberCountText = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x47E]).AsString(); //"SubscriberCountText").AsString();
                                item.AccessType = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x351]).AsString(); //"AccessType").AsString();
                                item.Subscription = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x68E]).AsString(); //"Subscription").AsString();
                                item.PictureNameSuffix = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x2DE]).AsString(); //"PictureNameSuffix").AsString();
                                item.StorageNameSuffix = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x30A]).AsString(); //"StorageNameSuffix").AsString();
                                var updateToken = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x69C]).AsString(); //"ProfilePictureUpdateToken").AsString();
                                //Check if to sync need for profile picture
                                //Cases:
                                //  1. When the user updates the profile picture
                                //  2. When a user subscribing the board download board profile picture
                                if (item.ThumbPicUpdateToken != updateToken)
                                {
                                    // A token equal to this string-table value is still stored on
                                    // the board, but no picture download is queued.
                                    if (updateToken != GbObfuscated.IOC.D0B.D0A[0xE3B]) //"null"))
                                    {
                                        // A ProfilePicUpdate row keyed by the board records that
                                        // its picture needs fetching.
                                        var pp = new ProfilePicUpdate();
                                        pp.Key = key;
                                        dal.SaveItem(pp);
                                    }
                                    item.ThumbPicUpdateToken = updateToken;
                                }
                            }
                        }
                        // Cleared for every local board reached here, whether deleted, updated or
                        // unchanged.
                        item.IsMarkedToSync = false;
                        dal.SaveItem(item);
                    }
                }
                return 200;
            }
            catch(System.Exception)
            {
                // Any exception, for instance a reply that is not an array, is reported as 497
                // instead of propagating.
                return 497;
            }
        }
    }
}
