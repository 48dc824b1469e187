/*
 * Builds the "logout" request body. It sends a fixed mt of 1 and, as xmpp_client_id, the instance
 * ID captured at construction.
 */
using System.Runtime.CompilerServices;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiLogout : ApiBase
    {
        private int mt;
        private string senderId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiLogout(Instance inst) : base(inst)
        {
            ApiName = "logout";

            mt = 1;
            senderId = inst.ID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var inputObj = new JsonObject();

            // Unlike the post and link calls, xmpp_client_id is sent even when the captured ID is
            // empty.
            inputObj.Add("mt", JsonValue.CreateNumberValue(mt));
            inputObj.Add("xmpp_client_id", JsonValue.CreateStringValue(senderId));

            return inputObj;
        }
    }
}
