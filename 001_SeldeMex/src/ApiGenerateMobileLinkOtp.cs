/*
 * Builds the request that asks for a one-time code to link a mobile number; the API name comes
 * from Global.ApiGenerateMobileLinkOtp rather than a literal. It always sends the number, and adds
 * a request ID only when the helper returns one.
 */
using System;

namespace SeldeMex
{
    public class ApiGenerateMobileLinkOtp : ApiBase
    {
        public string mobile;
        private string requestId;
        private Instance inst;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ApiGenerateMobileLinkOtp(Instance inst) : base(inst) { this.inst = inst; ApiName = Global.ApiGenerateMobileLinkOtp; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Windows.Data.Json.JsonObject GetJsonInput()
        {
            var jsonObj = new Windows.Data.Json.JsonObject();
            jsonObj.Add("mobile", Windows.Data.Json.JsonValue.CreateStringValue(mobile));
            // The key is the user ID plus "-mobileLinkOtpRequest" and does not include the number,
            // so it is the same for every number this user submits.
            requestId = Global.GetRequestParameters3_av22(inst.LoggedInUserId + "-mobileLinkOtpRequest");
            if (!String.IsNullOrEmpty(requestId))
            {
                jsonObj.Add("requestId", Windows.Data.Json.JsonValue.CreateStringValue(requestId));
            }
            return jsonObj;
        }
    }
}
