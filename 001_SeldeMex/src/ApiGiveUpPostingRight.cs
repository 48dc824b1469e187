/*
 * Gives up the user's posting right on a board and then clears the matching local rights records.
 * GetJsonInput always sends boardId and adds the instance id and boardDn only when they are
 * non-empty. On200Ok then runs a statement with AcccessRightType.AuthorizedUser and boardId as
 * parameters.
 */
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
using Android.Support.V4.View;

namespace SeldeMex
{
    public class ApiGiveUpPostingRight : ApiBase
    {
        public string boardId;
        /// <summary>
        /// Optional; left out of the request when null or empty.
        /// </summary>
        public string boardDn;
        private string instanceId;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGiveUpPostingRight(Instance inst) : base(inst)
        {
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0xB8C];    //GiveUpPostingRight
            // Captured once at construction, so later changes to inst.ID are not seen by this
            // request.
            instanceId = inst.ID;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            JsonObject jsonInput = new JsonObject();
            jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0x3DF], JsonValue.CreateStringValue(this.boardId));
            // Empty values are omitted rather than sent as empty strings.
            if (!string.IsNullOrEmpty(this.instanceId))
                jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0xBA2], JsonValue.CreateStringValue(this.instanceId));
            if(!string.IsNullOrEmpty(this.boardDn))
                jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0x2FE], JsonValue.CreateStringValue(this.boardDn));
            return jsonInput;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            //Delete all entries
            dal.ExecuteScalerValue<int>(GbObfuscated.IOC.D0B.D0A[0xBBA],    //DELETE FROM PostingRightStat WHERE UserType=? And BoardId=?", (int)AcccessRightType.AuthorizedUser, boardId);
                (int)AcccessRightType.AuthorizedUser, boardId);
            // The statement's scalar result is discarded, and success is reported whatever it
            // returns.
            return 200;
        }

    }
}
