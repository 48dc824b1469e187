/*
 * Sends a "deleteAppBoard" request for one board and, once the server answers 200, hands the local
 * deletion to the app service. GetJsonInput adds the instance ID, display name and request ID only
 * when each is non-empty. On200Ok builds an Intent for inst.TypeAppService that carries a command
 * and the board ID, and passes it to InitService.
 */
using System;

namespace SeldeMex
{
    public class ApiDeleteBoard : ApiBase
    {
        public string boardId;
        public string boardDn;
        private string instId;
        private string requestId = null;
        private Instance inst = null;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ApiDeleteBoard(Instance inst) : base(inst) { ApiName = "deleteAppBoard"; this.inst = inst; instId = this.inst.ID; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Windows.Data.Json.JsonObject GetJsonInput()
        {
            var jsonObj = new Windows.Data.Json.JsonObject();
            jsonObj.Add("boardId", Windows.Data.Json.JsonValue.CreateStringValue(boardId));
            if (!String.IsNullOrEmpty(instId))
            {
                jsonObj.Add("instId", Windows.Data.Json.JsonValue.CreateStringValue(instId));
            }
            if (!String.IsNullOrEmpty(boardDn))
            {
                jsonObj.Add("boardDn", Windows.Data.Json.JsonValue.CreateStringValue(boardDn));
            }

            // The request key joins the logged-in user ID and the board ID with a hyphen, so user
            // "u1" and board "b7" give "u1-b7". If the helper returns null or empty, no requestId
            // is sent.
            requestId = Global.GetRequestParameters3_av22(inst.LoggedInUserId + "-" + boardId);
            if (!String.IsNullOrEmpty(requestId))
            {
                jsonObj.Add("requestId", Windows.Data.Json.JsonValue.CreateStringValue(requestId));
            }

            return jsonObj;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            var deleteBoardIntent = new Android.Content.Intent(Android.App.Application.Context, inst.TypeAppService);
            // The command value and the board ID extra's key both come from StringTable entries,
            // not from literals.
            deleteBoardIntent.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(1492));
            deleteBoardIntent.PutExtra(StringTable.Get(722), boardId);
            inst.InitService(deleteBoardIntent);
            return 200;
        }
    }
}
