using Windows.Data.Json;
using System.Runtime.CompilerServices;

namespace SeldeMex
{
    /// <summary>
    /// Adds one member by email; the optional name is sent only when it is non-empty.
    /// </summary>
    public class ApiAddBoardMember : ApiBase
    {
        #region Members

        public string boardId;

        public string email;

        public string name;

        Instance instance;

        #endregion Members

        #region Public methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiAddBoardMember(Instance inst) : base(inst)
        { 
            this.instance = inst; 
            this.ApiName = "AddMember"; 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var reqData = new JsonObject();
            reqData.Add("boardId", JsonValue.CreateStringValue(this.boardId));
            reqData.Add("email", JsonValue.CreateStringValue(this.email));
            if (!string.IsNullOrEmpty(this.name))
            {
                reqData.Add("name", JsonValue.CreateStringValue(this.name));
            }
            // The k value is built from user id, fixed text, board id and email, in this order;
            // changing any part or the order changes the value.
            var rp3 = Global.GetRequestParameters3_av22(this.instance.LoggedInUserId + "gqrcrvcrrbgrestb" + this.boardId + this.email);
            // When the helper returns null or empty, the request is sent without k.
            if (!string.IsNullOrEmpty(rp3))
            {
                reqData.Add("k", JsonValue.CreateStringValue(rp3));
            }
            return reqData;
        }

        #endregion Public methods
    }
}
