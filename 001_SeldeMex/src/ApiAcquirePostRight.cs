using Windows.Data.Json;
using System.Runtime.CompilerServices;

namespace SeldeMex
{
    /// <summary>
    /// Gains posting rights with a one-time code; on success the cached board role becomes Writer.
    /// </summary>
    public class ApiAcquirePostRight : ApiBase
    {
        #region Members

        public string boardId;

        public string otp;

        public string userName;

        string iKey;

        public string boardDn;

        Instance instance;

        #endregion Members

        #region Public methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiAcquirePostRight(Instance inst) : base(inst)
        { 
            this.instance = inst; 
            this.ApiName = "AcquireRight"; 
            iKey = this.instance.ID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var reqData = new JsonObject();
            reqData.Add("boardId", JsonValue.CreateStringValue(this.boardId));
            reqData.Add("otp", JsonValue.CreateStringValue(this.otp));
            reqData.Add("userName", JsonValue.CreateStringValue(this.userName));
            // _ikey is added only for a non-empty instance ID, as in ApiAcquireOwnership.
            if (!string.IsNullOrEmpty(this.iKey))
            {
                reqData.Add("_ikey", JsonValue.CreateStringValue(this.iKey));
            }
            // The same boardDn field is sent here as newUserDn, unlike newBoardOwnerDn in the
            // ownership call.
            if (!string.IsNullOrEmpty(this.boardDn))
            {
                reqData.Add("newUserDn", JsonValue.CreateStringValue(this.boardDn));
            }
            return reqData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            // The local role is set only after the server accepts the code, so a failed request
            // leaves the cache unchanged.
            dal.ExecuteScalerValue<int>("UPDATE Board SET UserRole=? WHERE BoardId=?", new object[] 
            {
                (int)eBoardRole.Writer, this.boardId
            });
            return 200;
        }

        #endregion Public methods
    }
}
