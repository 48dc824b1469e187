/*
 * Builds the "gnrtOtpFrPst" request for a one-time code tied to a board. It sends the board ID,
 * adds a request ID when the helper returns a non-empty one, and leaves response handling to
 * ApiBase.
 */
using System;

namespace SeldeMex
{
    public class ApiGeneratePostRightOTP : ApiBase
    {
        public string boardId;
        private string reqId;
        private Instance inst;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ApiGeneratePostRightOTP(Instance inst) : base(inst) { ApiName = "gnrtOtpFrPst"; this.inst = inst; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Windows.Data.Json.JsonObject GetJsonInput()
        {
            var jsonObj = new Windows.Data.Json.JsonObject();
            jsonObj.Add("boardId", Windows.Data.Json.JsonValue.CreateStringValue(boardId));
            // The key is the user ID, "-postRightOtpRequest-" and the board ID, for example
            // "u1-postRightOtpRequest-b7". It differs from the ownership key only in its marker.
            reqId = Global.GetRequestParameters3_av22(inst.LoggedInUserId + "-postRightOtpRequest-" + boardId);
            if (!String.IsNullOrEmpty(reqId))
            {
                jsonObj.Add("requestId", Windows.Data.Json.JsonValue.CreateStringValue(reqId));                
            }
            return jsonObj;
        }
    }
}
