/*
 * Builds the body for sending an account password. It carries only loginId, which the caller sets
 * before GetJsonInput, under the login ID key.
 */
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiSendAccountPassword : ApiBase
    {
        public string loginId;
        
        public ApiSendAccountPassword(Instance inst)
            : base(inst)
        {
            ApiName = WindowsCE.NLS.Get("apiSendAccountPassword"); //"SendAccountPassword";
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();
            v.Add(WindowsCE.NLS.Get("apiInputLoginId"), JsonValue.CreateStringValue(loginId)); //"loginId

            return v;
        }
    }
}
