/*
 * Fetches the follower count for a board and mirrors it into the local Board record. GetJsonInput
 * sends boardId. On200Ok reads the count as an integer and exposes it as text in FollowCount. It
 * writes the count to the board's SubscriberCountText only when the board exists locally and the
 * text differs.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Media;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Android.Hardware;
using Android.Net;
using Android.Database;
using SQLite;
using Android.Provider;
using Android.Webkit;
using static Android.Views.View;
using Android.Support.V7.App;
using android = Android;
using Android.Support.V7.Widget;
using static Android.Support.V7.Widget.RecyclerView;
using Android.Graphics.Drawables;
using ZXing;
using ZXing.Mobile;
using Android.Util;
using Microsoft.WindowsAzure.MobileServices;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V4.App;
using Android.Runtime;
using System.Runtime.CompilerServices;
using Android.Content.PM;
using Android.Support.Design.Widget;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiGetFollowCount : ApiBase
    {
        public string boardId;
        public string FollowCount;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGetFollowCount(Instance inst) : base(inst)
        {
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0xC2E]; //GetFollowCount
            // Starts empty so callers see an empty string when the reply carries no count.
            FollowCount = String.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            JsonObject jsonInput = new JsonObject();
            jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0x3DF], JsonValue.CreateStringValue(this.boardId));
            return jsonInput;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            int? count = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0xC52]).AsInteger();  //FollowCount
            // A missing or non-integer count leaves FollowCount empty and the database untouched,
            // yet the method still reports 200.
            if(count != null)
            {
                FollowCount = count.ToString();
                var board = dal.GetItem<Board>(boardId);
                // ID 0 means GetItem found no stored board. For example, a count of 12 against
                // stored text "12" skips the save.
                if (board.ID != 0 && FollowCount != board.SubscriberCountText)
                {
                    //Only if the vlaues changed, save item, this will asertain correct do updates to board
                    board.SubscriberCountText = FollowCount;
                    dal.SaveItem(board);
                }
            }
            return 200;
        }
    }
}
