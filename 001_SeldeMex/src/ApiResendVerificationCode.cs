/*
 * Builds the body for resending a verification code. It holds only the login ID, which the caller
 * sets on loginId before GetJsonInput is called.
 */
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiResendVerificationCode : ApiBase
    {
        public string loginId;
        
        public ApiResendVerificationCode(Instance inst)
            : base(inst)
        {
            ApiName = WindowsCE.NLS.Get("apiResendVerificationCode"); //"ResendVerificationCode";
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();
            v.Add(WindowsCE.NLS.Get("apiInputLoginId"), JsonValue.CreateStringValue(loginId)); //"loginId

            return v;
        }
    }
}
