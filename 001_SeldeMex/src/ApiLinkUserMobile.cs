/*
 * Sends a one-time code to the "linkUserMobile" call. On a 200 reply it passes the returned pa_id
 * to the instance's ResetLinkedMobile. The instance ID is read once in the constructor, so
 * GetJsonInput sends that captured string.
 */
using System.Runtime.CompilerServices;
using Microsoft.WindowsAzure.MobileServices;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiLinkUserMobile : ApiBase
    {
        public string otp;

        private string _senderID = "";
        private Instance _inst;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiLinkUserMobile(Instance inst) : base(inst)
        {
            _senderID = inst.ID;
            _inst = inst;
            ApiName = "linkUserMobile";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var inputObj = new JsonObject();

            inputObj.Add("otp", JsonValue.CreateStringValue(otp));

            // xmpp_client_id is added only when the captured ID is non-empty. otp is always sent.
            if (!string.IsNullOrEmpty(_senderID))
            {
                inputObj.Add("xmpp_client_id", JsonValue.CreateStringValue(_senderID));
            }

            return inputObj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            // pa_id is read from the parsed reply in Result and handed on as it is, with no empty
            // check.
            var mid = Result.Get("pa_id").AsString();

            _inst.ResetLinkedMobile(mid);

            return 200;
        }
    }
}
