/*
 * Builds the body for revoking a user's posting right on a board. The board ID and user ID are
 * always sent, and boardDn is added only when it is non-empty.
 */
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiRevokePostingRight : ApiBase
    {
        public string boardId;
        public string userId;

        /// <summary>
        /// Optional: null or empty leaves this field out of the request.
        /// </summary>
        public string boardDn;

        public ApiRevokePostingRight(Instance inst)
            : base(inst)
        {
            ApiName = WindowsCE.NLS.Get("apiRevokePostingRight"); //"RevokePostingRight";
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();

            v.Add(WindowsCE.NLS.Get("apiInputBoardId"), JsonValue.CreateStringValue(boardId)); //"bid"
            v.Add(WindowsCE.NLS.Get("apiInputUserId"), JsonValue.CreateStringValue(userId));
            if (!string.IsNullOrEmpty(boardDn))
            {
                v.Add(WindowsCE.NLS.Get("apiInputBoardDn"), JsonValue.CreateStringValue(boardDn));
            }

            return v;
        }
    }
}
