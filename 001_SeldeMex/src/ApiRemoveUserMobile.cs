/*
 * Asks for removal of the linked mobile for this instance. The constructor captures inst.ID,
 * GetJsonInput sends it only if it is non-empty, and On200Ok clears the instance's linked mobile
 * by passing an empty string.
 */
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiRemoveUserMobile : ApiBase
    {
        Instance inst;
        string userId = "";
        
        public ApiRemoveUserMobile(Instance inst)
            : base(inst)
        {
            this.inst = inst;
            userId = inst.ID;

            ApiName = WindowsCE.NLS.Get("apiRemoveUserMobile"); //"RemoveUserMobile";
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();

            // When the ID is empty, the body is an empty JSON object.
            if (!string.IsNullOrEmpty(userId))
            {
                v.Add(WindowsCE.NLS.Get("apiInputUserId"), JsonValue.CreateStringValue(userId)); //"id"
            }

            return v;
        }

        public override int On200Ok(DAL dal)
        {
            inst.ResetLinkedMobile("");
            return 200;
        }
    }
}
