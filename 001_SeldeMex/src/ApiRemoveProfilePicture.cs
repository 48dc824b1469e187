/*
 * Builds the body for removing a profile picture. The only field is the board ID, which the caller
 * must set on boardId before GetJsonInput runs.
 */
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiRemoveProfilePicture : ApiBase
    {
        public string boardId;
        
        public ApiRemoveProfilePicture(Instance inst)
            : base(inst)
        {
            ApiName = WindowsCE.NLS.Get("apiRemoveProfilePicture"); //"RemoveProfilePicture";
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();

            v.Add(WindowsCE.NLS.Get("apiInputBoardId"), JsonValue.CreateStringValue(boardId)); //"bid"

            return v;
        }
    }
}
