/*
 * Builds the JSON body for the "initRegistration" call from a login id, a password, a numeric av
 * and an optional token. The login id goes out under the snake_case key login_id. A token, when
 * present, brings an extra mt flag with it.
 */
using System.Runtime.CompilerServices;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiInitRegistration : ApiBase
    {
        public string loginId;
        public string password;
        public int av;
        public string token;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiInitRegistration(Instance inst) : base(inst)
        {
            ApiName = "initRegistration";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var inputObj = new JsonObject();

            // login_id, password and av are always sent, whatever their values.
            inputObj.Add("login_id", JsonValue.CreateStringValue(loginId));
            inputObj.Add("password", JsonValue.CreateStringValue(password));
            inputObj.Add("av", JsonValue.CreateNumberValue(av));

            // Only a non-empty token adds both mt=1 and token. With a null or "" token the body
            // has just three keys.
            if (!string.IsNullOrEmpty(token))
            {
                inputObj.Add("mt", JsonValue.CreateNumberValue(1));
                inputObj.Add("token", JsonValue.CreateStringValue(token));
            }

            return inputObj;
        }
    }
}
