/*
 * Builds the JSON body for the "initImageMessage" call. The caller sets boardId, right and fileId,
 * and GetJsonInput copies each one into the object under a key of the same name.
 */
using System.Runtime.CompilerServices;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiInitImageMessage : ApiBase
    {
        public string boardId;
        public string right;
        public string fileId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiInitImageMessage(Instance inst) : base(inst)
        {
            ApiName = "initImageMessage";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var inputObj = new JsonObject();

            // All three keys are always added. There is no empty check here, unlike the optional
            // keys in ApiPostMessage.
            inputObj.Add("boardId", JsonValue.CreateStringValue(boardId));
            inputObj.Add("right", JsonValue.CreateStringValue(right));
            inputObj.Add("fileId", JsonValue.CreateStringValue(fileId));

            return inputObj;
        }

    }
}
