/*
 * Builds the "editBoardMember" request that renames a board member. The board ID, email and new
 * name are always sent exactly as they were set on the public fields. This class has no On200Ok
 * override, so ApiBase handles the response.
 */
namespace SeldeMex
{
    public class ApiEditBoardMember : ApiBase
    {
        public string boardId;
        public string email;
        public string newName;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ApiEditBoardMember(Instance inst) : base(inst) { ApiName = "editBoardMember"; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Windows.Data.Json.JsonObject GetJsonInput()
        {
            var jsonObj = new Windows.Data.Json.JsonObject();
            jsonObj.Add("boardId", Windows.Data.Json.JsonValue.CreateStringValue(boardId));
            jsonObj.Add("email", Windows.Data.Json.JsonValue.CreateStringValue(email));
            jsonObj.Add("newName", Windows.Data.Json.JsonValue.CreateStringValue(newName));

            return jsonObj;
        }
    }
}
