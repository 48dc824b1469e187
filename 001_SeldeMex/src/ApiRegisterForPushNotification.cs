/*
 * Builds the request body for push-notification registration. The constructor sets the type to 1
 * and copies the instance ID, and the caller must set token before GetJsonInput packs all three
 * into one JSON object.
 */
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiRegisterForPushNotification : ApiBase
    {
        public string token;

        int type;
        string userId;
        
        public ApiRegisterForPushNotification(Instance inst)
            : base(inst)
        {
            ApiName = WindowsCE.NLS.Get("apiRegisterForPushNotification"); //"RegisterForPushNotification";

            type = 1;
            // Captured once here, so a later change to inst.ID does not reach the request body.
            userId = inst.ID;
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();
            v.Add(WindowsCE.NLS.Get("apiInputType"), JsonValue.CreateNumberValue(type)); //"type"
            v.Add(WindowsCE.NLS.Get("apiInputUserId"), JsonValue.CreateStringValue(userId)); //"id"
            v.Add(WindowsCE.NLS.Get("apiInputToken"), JsonValue.CreateStringValue(token)); //"token"

            return v;
        }
    }
}
