using Windows.Data.Json;
using System.Runtime.CompilerServices;

namespace SeldeMex
{
    /// <summary>
    /// Claims board ownership with a one-time code and records the SystemOwner role locally when
    /// the service returns 200.
    /// </summary>
    public class ApiAcquireOwnership : ApiBase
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
        public ApiAcquireOwnership(Instance inst) : base(inst)
        {
            this.instance = inst;
            this.ApiName = "AcquireOwnership";
            iKey = this.instance.ID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var reqData = new JsonObject();
            reqData.Add("boardId", JsonValue.CreateStringValue(this.boardId));
            reqData.Add("otp", JsonValue.CreateStringValue(this.otp));
            reqData.Add("userName", JsonValue.CreateStringValue(this.userName));
            // _ikey is sent only when the instance has a non-empty ID.
            if (!string.IsNullOrEmpty(this.iKey))
            {
                reqData.Add("_ikey", JsonValue.CreateStringValue(this.iKey));
            }
            // The new display name is optional and goes under the newBoardOwnerDn key.
            if (!string.IsNullOrEmpty(this.boardDn))
            {
                reqData.Add("newBoardOwnerDn", JsonValue.CreateStringValue(this.boardDn));
            }
            return reqData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            // Only the role of the matching cached row changes; if the board is not cached
            // locally, the statement updates nothing.
            dal.ExecuteScalerValue<int>("UPDATE Board SET UserRole=? WHERE BoardId=?", new object[] 
            {
                (int)eBoardRole.SystemOwner, this.boardId
            });
            return 200;
        }
        #endregion Public methods
    }
}
