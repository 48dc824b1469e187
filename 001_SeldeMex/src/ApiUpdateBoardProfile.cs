/*
 * Updates a board's profile. The caller sets boardId, profile and dn, and GetJsonInput sends all
 * three plus a v3 value derived from them and the logged-in user ID.
 */
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiUpdateBoardProfile : ApiBase
    {
        public string boardId;
        public string profile;
        public string dn;

        Instance inst;
        
        public ApiUpdateBoardProfile(Instance inst)
            : base(inst)
        {
            this.inst = inst;
            ApiName = WindowsCE.NLS.Get("apiUpdateBoardProfile"); //"UpdateBoardProfile";
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();

            v.Add(WindowsCE.NLS.Get("apiInputBoardId"), JsonValue.CreateStringValue(boardId)); //"bid"

            v.Add(WindowsCE.NLS.Get("apiInputAivaProfile"), JsonValue.CreateStringValue(profile)); //"profile"
            v.Add(WindowsCE.NLS.Get("apiInputBoardDn"), JsonValue.CreateStringValue(dn));

            // parameter @v3
            string getParams3 = Global.GetRequestParameters3_av22(inst.LoggedInUserId + "updateBoardProfile" + boardId + dn + profile);
            // The v3 input joins the user ID, the constant operation name, boardId, dn and profile
            // in that order. This differs from the order in which the fields are added to the
            // body. v3 is left out when the result is empty.
            if (!string.IsNullOrEmpty(getParams3))
            {
                v.Add(WindowsCE.NLS.Get("apiInputV3"), JsonValue.CreateStringValue(getParams3));  // "v3"
            }

            return v;
        }
    }
}
