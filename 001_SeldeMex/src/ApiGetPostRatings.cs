/*
 * Fetches per-star rating counts for one post and caches them as a PostRatingStat keyed by postId.
 * GetJsonInput sends boardId and postId. On200Ok parses the five counts from strings and stores
 * them both on this object and in the database. It stamps both with the current UTC time.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using System;
using System.Runtime.CompilerServices;
using Windows.Data.Json;
using Microsoft.WindowsAzure.MobileServices;

namespace SeldeMex
{
    public class ApiGetPostRatings : ApiBase
    {
        public string boardId;
        public string postId;
        public int rate1Count;
        public int rate2Count;
        public int rate3Count;
        public int rate4Count;
        public int rate5Count;
        public DateTime asOn;
        /// <summary>
        /// Kept so On200Ok can open its own DAL when none is passed.
        /// </summary>
        private Instance instance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGetPostRatings(Instance inst) : base(inst)
        {
            this.instance = inst;
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0xCC6];    //GetPostRatings
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            JsonObject jsonInput = new JsonObject();
            jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0x3DF], JsonValue.CreateStringValue(this.boardId));
            jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0x3C3], JsonValue.CreateStringValue(this.postId));
            return jsonInput;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            // A null dal is replaced by one built from the logged-in user id and the shared
            // database lock.
            dal = dal ?? new DAL(instance.LoggedInUserId, instance.DbLock);
            string rate1str = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0xCD4]).AsString(); //Rate1UsersCount").AsString();
            string rate2str = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0xCE2]).AsString(); //Rate2UsersCount").AsString();
            string rate3str = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0xCEE]).AsString(); //Rate3UsersCount").AsString();
            string rate4str = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0xCFA]).AsString(); //Rate4UsersCount").AsString();
            string rate5str = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0xD06]).AsString(); //Rate5UsersCount").AsString();
            
            // int.Parse throws on a missing or non-numeric count, and nothing here catches it, so
            // no record is saved in that case.
            this.rate1Count = int.Parse(rate1str);
            this.rate2Count = int.Parse(rate2str);
            this.rate3Count = int.Parse(rate3str);
            this.rate4Count = int.Parse(rate4str);
            this.rate5Count = int.Parse(rate5str);

            //Save down locally
            PostRatingStat ps = dal.GetItem<PostRatingStat>(postId);
            // Marks the cached row with a fixed version value from the string table.
            ps.Version = GbObfuscated.IOC.D0B.D0A[0x419]; //""local";
            ps.Key = this.postId;
            ps.BoardId = this.boardId;
            // One timestamp is assigned to both the cached record and asOn, so the two match after
            // a successful call.
            ps.AsOn = this.asOn = DateTime.UtcNow;
            ps.Rate1Count = this.rate1Count;
            ps.Rate2Count = this.rate2Count;
            ps.Rate3Count = this.rate3Count;
            ps.Rate4Count = this.rate4Count;
            ps.Rate5Count = this.rate5Count;
            dal.SaveItem(ps);
            return 200;
        }

    }
}
