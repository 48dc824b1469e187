/*
 * Builds the "profilePictureUpdated" body, which carries only the boardId set by the caller.
 */
using System.Runtime.CompilerServices;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiProfilePictureUpdated : ApiBase
    {
        public string boardId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiProfilePictureUpdated(Instance inst) : base(inst)
        {
            ApiName = "profilePictureUpdated";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var inputObj = new JsonObject();

            // boardId is always added, with no empty check.
            inputObj.Add("boardId", JsonValue.CreateStringValue(boardId));

            return inputObj;
        }

    }
}
