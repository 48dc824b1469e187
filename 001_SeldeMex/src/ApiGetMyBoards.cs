/*
 * Rebuilds the local board list from the server's list of the user's boards. On200Ok first deletes
 * local boards whose keys the reply no longer contains. It then upserts every returned board with
 * its Dn and converted type and sets IsMarkedToSync, which ApiGetMyBoardProfiles later clears.
 */
using Android.Graphics;
using Android.Net;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using Microsoft.WindowsAzure.MobileServices.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Windows.Data.Json;
using Microsoft.WindowsAzure.MobileServices;
using static Android.Views.View;

namespace SeldeMex
{
    public class ApiGetMyBoards : ApiBase
    {
        /// <summary>
        /// Kept for the storage paths passed to AppService.DeleteBoardFromLocalDb.
        /// </summary>
        private Instance inst;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGetMyBoards(Instance inst) : base(inst)
        {
            this.inst = inst;
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0x277D]; //"GetMyBoards
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            try
            {
                var jsonA = this.Result.AsArray();
                var count = jsonA.Count;
                var ids = "";
                var idValues = new List<object>();
                for (int i = 0; i < count; i++)
                {
                    // One placeholder per returned board, with idValues supplying the keys in the
                    // same order. For example, three boards give "?,?,?" once the trailing comma
                    // is trimmed.
                    ids += "?,";
                    idValues.Add(jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x548]).AsString());
                }
                ids = ids.TrimEnd(',');
                //Delete if we have boards in local db, but not returned by this API call anymore.
                var localBoards = dal.QueryRecords<BoardQuickDetail>(GbObfuscated.IOC.D0B.D0A[0x4A6] + ids + GbObfuscated.IOC.D0B.D0A[0x793], idValues.ToArray());  //"Select Key FROM Board WHERE Key NOT IN (" + ids + ") AND Type != " + (int)BoardTypes.UnknownCreatedByMeForSync);
                foreach(var b in localBoards)
                {
                    AppService.DeleteBoardFromLocalDb(dal, b.Key, inst.SPBoardProfileImagesPath, inst.SPBoardProfileTnImagesPath, inst.SPBoardPostImagesPath, inst.SPBoardPostImagesThumbnailsPath);
                }
                for (int i = 0; i < count; i++)
                {
                    string key = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x548]).AsString(); //"BoardId").AsString();
                   
                    var item = dal.GetItem<Board>(key);
                    item.Dn = jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x2FE]).AsString(); //"Dn").AsString();
                    item.Type = Global.ConvertToLocalBoardType(jsonA[i].Get(GbObfuscated.IOC.D0B.D0A[0x351]).AsString()); //"TagName").AsString());
                    //This means cloud item is unknown to us
                    if (item.ID == 0)
                    {
                        // GetItem returned an unsaved record, so the key has to be set before
                        // saving creates it.
                        item.Key = key;
                    }
                    item.IsMarkedToSync = true;
                    dal.SaveItem(item);
                }
                return 200;
            }
            catch(System.Exception)
            {
                // Any exception is reported as 497, and deletions already done are not rolled
                // back.
                return 497;
            }
        }
    }
}
