/*
 * Builds the "postMessage" body for a board post that may carry text, a message URL or a document
 * URL, plus optional metadata. boardId and right are always sent. Every other key is added only
 * when its value is non-empty. While building the body, GetJsonInput also computes rp3 through
 * Global.GetRequestParameters3_av22. That value depends on _inst.LoggedInUserId at the moment of
 * the call.
 */
using System.Runtime.CompilerServices;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiPostMessage : ApiBase
    {
        public string boardId;
        public string right;
        public string msgText;
        public string msgUrl;
        public string docUrl;
        public string ce;
        public string fSize;
        private string senderId;
        public string dn;
        private string requestParameters3;
        public string fileChksm;
        private Instance _inst;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiPostMessage(Instance inst) : base(inst)
        {
            ApiName = "postMessage";

            senderId = inst.ID;
            _inst = inst;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var inputObj = new JsonObject();

            inputObj.Add("boardId", JsonValue.CreateStringValue(boardId));
            inputObj.Add("right", JsonValue.CreateStringValue(right));

            // The rp3 input is the user id, "|", the board id and the content, with no separator
            // between board id and content. For example, user "u1", board "b7" and text "hi" give
            // "u1|b7hi".
            if (!string.IsNullOrEmpty(msgText))
            {
                inputObj.Add("msgText", JsonValue.CreateStringValue(msgText));
                requestParameters3 =
                    Global.GetRequestParameters3_av22(_inst.LoggedInUserId + "|" + boardId + msgText);
            }

            // When several content fields are set, each later one overwrites requestParameters3.
            // So rp3 follows the last non-empty field among msgText, msgUrl and docUrl.
            if (!string.IsNullOrEmpty(msgUrl))
            {
                inputObj.Add("msgUrl", JsonValue.CreateStringValue(msgUrl));
                requestParameters3 =
                    Global.GetRequestParameters3_av22(_inst.LoggedInUserId + "|" + boardId + msgUrl);
            }

            if (!string.IsNullOrEmpty(docUrl))
            {
                inputObj.Add("docUrl", JsonValue.CreateStringValue(docUrl));
                requestParameters3 =
                    Global.GetRequestParameters3_av22(_inst.LoggedInUserId + "|" + boardId + docUrl);
            }

            if (!string.IsNullOrEmpty(ce))
            {
                inputObj.Add("ce", JsonValue.CreateStringValue(ce));
            }

            if (!string.IsNullOrEmpty(fSize))
            {
                inputObj.Add("fSize", JsonValue.CreateStringValue(fSize));
            }

            if (!string.IsNullOrEmpty(senderId))
            {
                inputObj.Add("xmpp_client_id", JsonValue.CreateStringValue(senderId));
            }

            if (!string.IsNullOrEmpty(dn))
            {
                inputObj.Add("dn", JsonValue.CreateStringValue(dn));
            }

            // requestParameters3 is a field, not a local. A value computed by an earlier
            // GetJsonInput on the same object is therefore still present when no content field is
            // set now.
            if (!string.IsNullOrEmpty(requestParameters3))
            {
                inputObj.Add("rp3", JsonValue.CreateStringValue(requestParameters3));
            }

            if (!string.IsNullOrEmpty(fileChksm))
            {
                inputObj.Add("file_chksm", JsonValue.CreateStringValue(fileChksm));
            }

            return inputObj;
        }
    }
}
