/*
 * Builds the body for resending a mobile-link code. The caller sets mobile, and GetJsonInput adds
 * it under the literal key "m", together with an optional v3 value.
 */
namespace SeldeMex
{
    using Windows.Data.Json;

    public class ApiResendMobileLinkOtp : ApiBase
    {
        public string mobile;

        string getParams3;
        Instance inst;

        public ApiResendMobileLinkOtp(Instance inst)
            : base(inst)
        {
            this.inst = inst;
            ApiName = WindowsCE.NLS.Get("apiResendMobileLinkOtp"); //"ResendMobileLinkOtp";
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();
            v.Add("m", JsonValue.CreateStringValue(mobile));

            // parameter @v3
            getParams3 = Global.GetRequestParameters3_av22(inst.LoggedInUserId + "resendMobileLinkOtp");
            // The v3 value comes from the logged-in user ID followed by a constant operation
            // string. It is left out when the helper returns null or empty.
            if (!string.IsNullOrEmpty(getParams3))
            {
                v.Add(WindowsCE.NLS.Get("apiInputV3"), JsonValue.CreateStringValue(getParams3));  // "v3"
            }

            return v;
        }
    }
}
