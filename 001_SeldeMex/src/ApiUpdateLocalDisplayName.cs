/*
 * Builds the body for changing the dn of a board. The caller sets both boardId and dn, and both
 * are sent unconditionally, with no v3 value added.
 */
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiUpdateLocalDisplayName : ApiBase
    {
        public string boardId;
        public string dn;
        
        public ApiUpdateLocalDisplayName(Instance inst)
            : base(inst)
        {
            ApiName = WindowsCE.NLS.Get("apiUpdateLocalDisplayName"); //"UpdateLocalDisplayName";
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();

            v.Add(WindowsCE.NLS.Get("apiInputBoardId"), JsonValue.CreateStringValue(boardId)); //"bid"
            v.Add(WindowsCE.NLS.Get("apiInputBoardDn"), JsonValue.CreateStringValue(dn));

            return v;
        }
    }
}
