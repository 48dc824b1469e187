/*
 * Builds the request body for the "altLogin" call and, on a 200 response, copies the returned
 * session data into the owning Instance. Callers fill the public fields before the base class
 * sends the request. GetJsonInput always sends loginId, password, av and altId. It adds the
 * instance ID and token only when a token is set, and lsuid and lsgid only when those are set as
 * well. On200Ok starts the session and stores several server-supplied strings on the Instance,
 * turning missing values into empty strings. It then saves any app ID list as a preference and
 * clears the push registration flag.
 */
using System;
using Microsoft.WindowsAzure.MobileServices;

namespace SeldeMex
{
    /// <summary>
    /// Login to App Services 
    /// </summary>
    public class ApiCustomLogin : ApiBase
    {
        public string loginId;
        public string password;
        public int av;
        /// <summary>
        /// altId starts at 1 and nothing here changes it, so every request built by this class
        /// sends 1.
        /// </summary>
        private int altId = 1;
        private string instId;
        private Instance inst;
        public string token;
        public string lsuid;
        public int lsgid;
        private const string _SDKAppIds = "SDKAppIds";

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ApiCustomLogin(Instance inst)
            : base(inst)
        {
            ApiName = "altLogin"; this.inst = inst; instId = inst.ID;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Windows.Data.Json.JsonObject GetJsonInput()
        {
            var jsonObj = new Windows.Data.Json.JsonObject();
            jsonObj.Add("loginId", Windows.Data.Json.JsonValue.CreateStringValue(loginId));
            jsonObj.Add("password", Windows.Data.Json.JsonValue.CreateStringValue(password));
            jsonObj.Add("av", Windows.Data.Json.JsonValue.CreateNumberValue(av));
            jsonObj.Add("altId", Windows.Data.Json.JsonValue.CreateNumberValue(altId));

            if (!String.IsNullOrEmpty(token))
            {
                jsonObj.Add("instId", Windows.Data.Json.JsonValue.CreateStringValue(instId));
                jsonObj.Add("token", Windows.Data.Json.JsonValue.CreateStringValue(token));

                // lsuid and lsgid travel as a pair: both are sent only when lsuid is non-empty and
                // lsgid is non-zero, and only inside the token branch.
                if (!String.IsNullOrEmpty(lsuid) && lsgid != 0)
                {
                    jsonObj.Add("lsuid", Windows.Data.Json.JsonValue.CreateStringValue(lsuid));
                    jsonObj.Add("lsgid", Windows.Data.Json.JsonValue.CreateNumberValue(lsgid));
                }
            }

            return jsonObj;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            // A missing or non-integer syncInterval gives null from AsInteger, which the
            // null-coalescing operator turns into 0.
            int syncInterval = Result.Get("syncInterval").AsInteger() ?? 0;

            // The session stores the login ID lower-cased, whatever case the caller typed.
            inst.InitSession(Result.Get("userId").AsString(),
                             Result.Get("userDn").AsString(),
                             Result.Get("boardId").AsString(),
                             Result.Get("boardDn").AsString(),
                             loginId.ToLower(),
                             syncInterval,
                             Result.Get("profile").AsString());

            string asru = Result.Get("asru").AsString();
            // Null or empty values become "" here and in the three blocks below, so these Instance
            // properties never receive null from this response.
            if (String.IsNullOrEmpty(asru))
            {
                asru = "";
            }

            inst.AppServiceRootUrl = asru;

            string eids = Result.Get("eids").AsString();
            if (String.IsNullOrEmpty(eids))
            {
                eids = "";
            }
            inst.ExcludedServiceIDs = eids;                                                       
            
            string umsg = Result.Get("umsg").AsString();
            if (String.IsNullOrEmpty(umsg))
            {
                umsg = "";
            }
            inst.UpdateRequiredMessage = umsg;

            string fids = Result.Get("fids").AsString();
            if (String.IsNullOrEmpty(fids))
            {
                fids = "";
            }
            inst.FeedbackIDs = fids;

            string appIDs = Result.Get("appIDs").AsString();
            // Unlike the fields above, appIDs is written only when present, so a previously saved
            // list stays when the server omits it.
            if (!String.IsNullOrEmpty(appIDs))
            {
                Global.SetStringPreference(Global.PREFERENCE_GROUP_AUTO_INSTALL, _SDKAppIds, appIDs);                
            }

            // Runs after every successful login and sets the push registration flag to false.
            Global.SetRegisterForPushNotification(false);

            return 200;
        }
    }
}
