/*
 * Builds the "deleteBoardMember" request that removes one member, named by email, from a board. It
 * adds the board display name and a request ID only when they are non-empty, and leaves response
 * handling to ApiBase.
 */
using System;

namespace SeldeMex
{
    public class ApiDeleteBoardMember : ApiBase
    {
        public string boardId;
        public string email;
        public string boardDn;
        private Instance inst;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ApiDeleteBoardMember(Instance inst) : base(inst) { ApiName = "deleteBoardMember"; this.inst = inst; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Windows.Data.Json.JsonObject GetJsonInput()
        {
            var jsonObj = new Windows.Data.Json.JsonObject();
            jsonObj.Add("boardId", Windows.Data.Json.JsonValue.CreateStringValue(boardId));
            jsonObj.Add("email", Windows.Data.Json.JsonValue.CreateStringValue(email));
            if (!String.IsNullOrEmpty(boardDn))
            {
                jsonObj.Add("boardDn", Windows.Data.Json.JsonValue.CreateStringValue(boardDn));
            }
            string requestId = Global.GetRequestParameters3_av22(inst.LoggedInUserId + "-deleteMember-" + boardId + email);
            if (!String.IsNullOrEmpty(requestId))
            {
                jsonObj.Add("requestId", Windows.Data.Json.JsonValue.CreateStringValue(requestId));
            }
            
            return jsonObj;
        }
    }
}
