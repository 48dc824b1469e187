using Microsoft.WindowsAzure.MobileServices;
using Windows.Data.Json;
using System;
using System.Runtime.CompilerServices;

namespace SeldeMex
{
    /// <summary>
    /// Creates a board on the server and, on success, stores a local Board row built from the
    /// request and the server's reply.
    /// </summary>
    public class ApiCreateBoard : ApiBase
    {
        #region Members

        public string boardId;

        public string dn;

        public string type;

        public string profile;

        string iKey;

        #endregion Members

        #region Public methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiCreateBoard(Instance inst) : base(inst)
        {
            this.ApiName = "CreateBoard";
            // Defaults to PUBLIC; callers may overwrite type before sending.
            this.type = "PUBLIC";
            this.iKey = inst.ID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var reqData = new JsonObject();
            reqData.Add("boardId", JsonValue.CreateStringValue(this.boardId));
            reqData.Add("type", JsonValue.CreateStringValue(this.type));
            reqData.Add("dn", JsonValue.CreateStringValue(this.dn));
            reqData.Add("profile", JsonValue.CreateStringValue(this.profile));
            if (!string.IsNullOrEmpty(this.iKey))
            {
                reqData.Add("_ikey", JsonValue.CreateStringValue(this.iKey));
            }
            // Fixed s and v numbers are sent with every create request.
            reqData.Add("s", JsonValue.CreateNumberValue(1));
            reqData.Add("v", JsonValue.CreateNumberValue(22));
            return reqData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            var refreshedBoard = new Board();
            // The local key is lowercased; lookups must use the same case.
            refreshedBoard.Key = this.boardId.ToLower();
            refreshedBoard.Dn = this.dn;
            refreshedBoard.AccessType = this.type;
            refreshedBoard.Type = (int)eBoardType.Post;
            refreshedBoard.Profile = this.profile;
            // creationTime is parsed and converted to UTC; a missing or unparsable value throws
            // here, before anything is saved.
            refreshedBoard.CreationTime = DateTime.Parse(this.Result.Get("creationTime").AsString()).ToUniversalTime();
            refreshedBoard.ProfileUpdatedAt = this.Result.Get("profileUpdatedAt").AsString();
            refreshedBoard.SubscriberCountText = this.Result.Get("subsCountText").AsString();
            // The creator is subscribed to the new board from the start.
            refreshedBoard.Subscription = "on";
            refreshedBoard.PictureNameSuffix = this.Result.Get("pictureNameSuffix").AsString();
            refreshedBoard.StorageNameSuffix = this.Result.Get("storageNameSuffix").AsString();
            // Each field read from Result above must be present in the reply, or the Board row is
            // never saved.
            dal.SaveItem<Board>(refreshedBoard);
            return 200;
        }

        #endregion Public methods
    }
}
