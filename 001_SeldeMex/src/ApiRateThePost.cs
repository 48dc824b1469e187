/*
 * Builds the "rateThePost" body from a board id, a post id and an integer rate, all set by the
 * caller before the request is sent.
 */
using System.Runtime.CompilerServices;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiRateThePost : ApiBase
    {
        public string boardId;
        public string postId;
        public int rate;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiRateThePost(Instance inst) : base(inst)
        {
            ApiName = "rateThePost";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var inputObj = new JsonObject();

            inputObj.Add("boardId", JsonValue.CreateStringValue(boardId));
            inputObj.Add("postId", JsonValue.CreateStringValue(postId));
            // rate is sent as a JSON number with no range check. An unset field sends 0.
            inputObj.Add("rate", JsonValue.CreateNumberValue(rate));

            return inputObj;
        }

    }
}
