using Windows.Data.Json;
using System.Text;
using System.Runtime.CompilerServices;

namespace SeldeMex
{
    /// <summary>
    /// Adds several members in one call through the v2 endpoint.
    /// </summary>
    public class ApiBulkAddBoardMembers : ApiBase
    {
        #region Members

        public string boardId;

        public JsonArray emails;

        Instance instance;

        #endregion Members

        #region Public methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiBulkAddBoardMembers (Instance inst) : base(inst)
        { 
            this.instance = inst; 
            this.ApiName = "v2/AddMembers"; 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var reqData = new JsonObject();
            reqData.Add("boardId", JsonValue.CreateStringValue(this.boardId));
            reqData.Add("emails", this.emails);

            // Emails are joined in array order with no separator, so reordering the array changes
            // k even though the set of members is the same.
            var allEmails = string.Empty;

            // emails must not be null, and each entry must be a JSON string, or GetString throws.
            for (int i = 0; i < emails.Count; i++)
            {
                allEmails += emails[i].GetString();
            }

            var rp3 = Global.GetRequestParameters3_av22(this.instance.LoggedInUserId + "gqrcrvcrrbgrestb" + this.boardId + allEmails);
            if (!string.IsNullOrEmpty(rp3))
            {
                reqData.Add("k", JsonValue.CreateStringValue(rp3));
            }
            return reqData;
        }

        #endregion Public methods
    }
}
