/*
 * Sends a relogin request and applies the answer to the session. GetJsonInput packs the login ID,
 * password, av and a constant type of 1, and adds the instance ID and token only when a token is
 * set. On200Ok reinitialises the session with the returned ID and token, copies four settings onto
 * the instance and keeps video channel IDs as a preference.
 */
using Windows.Data.Json;
using Microsoft.WindowsAzure.MobileServices;

namespace SeldeMex
{
    public class ApiRelogin : ApiBase
    {
        public string userId; // login ID
        public string password;
        public int av;
        public string token;

        /// <summary>
        /// Kept so that GetJsonInput and On200Ok read and update the same instance that was handed
        /// to the base constructor.
        /// </summary>
        Instance inst;

        public ApiRelogin(Instance inst)
            : base(inst)
        {
            this.inst = inst;
            ApiName = WindowsCE.NLS.Get("apiRelogin"); //"Relogin";
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();
            v.Add(WindowsCE.NLS.Get("apiInputLoginId"), JsonValue.CreateStringValue(userId));
            v.Add(WindowsCE.NLS.Get("apiInputPassword"), JsonValue.CreateStringValue(password)); //"pw"
            v.Add(WindowsCE.NLS.Get("apiInputAv"), JsonValue.CreateNumberValue(av)); //"av"
            v.Add(WindowsCE.NLS.Get("apiInputType"), JsonValue.CreateNumberValue(1)); //"type"

            // The ID and token go together or not at all: a null or empty token leaves out both
            // fields.
            if (!string.IsNullOrEmpty(token))
            {
                v.Add(WindowsCE.NLS.Get("apiInputUserId"), JsonValue.CreateStringValue(inst.ID)); //"id"
                v.Add(WindowsCE.NLS.Get("apiInputToken"), JsonValue.CreateStringValue(token)); //"token"
            }

            return v;
        }

        public override int On200Ok(DAL dal)
        {
            // The session is reinitialised first, reading the result under the same keys that the
            // request uses for its ID and token inputs.
            inst.ReinitSession(Result.Get(WindowsCE.NLS.Get("apiInputUserId")).AsString()
                , Result.Get(WindowsCE.NLS.Get("apiInputToken")).AsString());

            string appServiceRootUrl = Result.Get(WindowsCE.NLS.Get("apiUpdateAppServiceRootUrl")).AsString(); //"appServiceRootUrl"
            // Each of the four settings turns a null or empty value into an empty string, so the
            // instance never holds null and any earlier value is overwritten.
            if (string.IsNullOrEmpty(appServiceRootUrl)) appServiceRootUrl = "";
            inst.AppServiceRootUrl = appServiceRootUrl;

            string excludedServiceIDs = Result.Get(WindowsCE.NLS.Get("apiUpdateExcludedServiceIDs")).AsString(); //"excludedServiceIDs"
            if (string.IsNullOrEmpty(excludedServiceIDs)) excludedServiceIDs = "";
            inst.ExcludedServiceIDs = excludedServiceIDs;

            string updateRequiredMessage = Result.Get(WindowsCE.NLS.Get("apiUpdateUpdateRequiredMessage")).AsString(); //"updateRequiredMessage"
            if (string.IsNullOrEmpty(updateRequiredMessage)) updateRequiredMessage = "";
            inst.UpdateRequiredMessage = updateRequiredMessage;

            string feedbackIDs = Result.Get(WindowsCE.NLS.Get("apiUpdateFeedbackIDs")).AsString(); //"feedbackIDs"
            if (string.IsNullOrEmpty(feedbackIDs)) feedbackIDs = "";
            inst.FeedbackIDs = feedbackIDs;

            string videoChannelIDs = Result.Get(WindowsCE.NLS.Get("apiRegisterVideoChannelIDs")).AsString(); //"videoChannelIDs"
            // Unlike the settings above, an empty video channel list leaves the stored preference
            // as it was.
            if (!string.IsNullOrEmpty(videoChannelIDs))
            {
                Global.SetStringPreference("global", "newVideoChannelIDs", videoChannelIDs);
            }

            return 200;
        }
    }
}
