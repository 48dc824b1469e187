/*
 * Builds the body for unfollowing a board. Its single field is boardId, which the caller sets
 * before GetJsonInput reads it.
 */
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiUnfollowBoard : ApiBase
    {
        public string boardId;
        
        public ApiUnfollowBoard(Instance inst)
            : base(inst)
        {
            ApiName = WindowsCE.NLS.Get("apiUnfollowBoard"); //"UnfollowBoard";
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();

            v.Add(WindowsCE.NLS.Get("apiInputBoardId"), JsonValue.CreateStringValue(boardId)); //"bid"

            return v;
        }
    }
}
