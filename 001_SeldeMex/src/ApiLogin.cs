/*
 * Performs the "login" call and turns a successful reply into session state on the instance.
 * GetJsonInput always sends av and mt. It adds the client id and token only when a token is set.
 * On200Ok passes the tokens, domain, uid, error code and pa_id to InitSession. It then copies four
 * optional strings into instance properties and updates the push settings.
 */
using System.Runtime.CompilerServices;
using Microsoft.WindowsAzure.MobileServices;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiLogin : ApiBase
    {
        public int av;
        private int mt;
        private string senderId;
        public string token;
        public string lsuid;
        public int lsgid;
        private Instance _inst;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiLogin(Instance inst) : base(inst)
        {
            ApiName = "login";

            // mt is fixed at 1 for every login request.
            mt = 1;
            senderId = inst.ID;
            _inst = inst;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            // When AsInteger yields null, err_code falls back to 0 before InitSession receives it.
            var errCode = Result.Get("err_code").AsInteger() ?? 0;
            _inst.InitSession(Result.Get("access_token").AsString(), Result.Get("token").AsString(),
                Result.Get("xmpp_token").AsString(), Result.Get("xmpp_domain").AsString(), Result.Get("uid").AsString(), errCode, Result.Get("pa_id").AsString());
            var appServiceRootUrl = Result.Get("mobile_service_url").AsString();
            // Each optional field below is normalised so the instance never gets null. For
            // example, a reply without mobile_service_url leaves AppServiceRootUrl set to "".
            if (string.IsNullOrEmpty(appServiceRootUrl))
            {
                appServiceRootUrl = "";
            }
            _inst.AppServiceRootUrl = appServiceRootUrl.ToString();

            var excludedServiceIDs = Result.Get("excluded_service_ids").AsString();
            if (string.IsNullOrEmpty(excludedServiceIDs))
            {
                excludedServiceIDs = "";
            }
            _inst.ExcludedServiceIDs = excludedServiceIDs.ToString();

            var updateRequiredMessage = Result.Get("update_required_message").AsString();
            if (string.IsNullOrEmpty(updateRequiredMessage))
            {
                updateRequiredMessage = "";
            }
            _inst.UpdateRequiredMessage = updateRequiredMessage.ToString();

            var feedbackIDs = Result.Get("feedback_ids").AsString();
            if (string.IsNullOrEmpty(feedbackIDs))
            {
                feedbackIDs = "";
            }
            _inst.FeedbackIDs = feedbackIDs.ToString();

            var pushNotificationVersion = Result.Get("push_notification_version").AsString();
            // The stored preference is overwritten only when the reply carries a version.
            // Otherwise the earlier value under "common" stays.
            if (!string.IsNullOrEmpty(pushNotificationVersion))
            {
                Global.SetStringPreference("common", "push_notification_version", pushNotificationVersion);
            }
            // This runs on every successful login, whether or not a version was returned.
            Global.SetRegisterForPushNotification(false);

            return 200;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var inputObj = new JsonObject();
            inputObj.Add("av", JsonValue.CreateNumberValue(av));
            inputObj.Add("mt", JsonValue.CreateNumberValue(mt));

            if (!string.IsNullOrEmpty(token))
            {
                inputObj.Add("xmpp_client_id", JsonValue.CreateStringValue(senderId));
                inputObj.Add("token", JsonValue.CreateStringValue(token));
                // lsuid and lsgid go out together or not at all. That needs a token, a non-empty
                // lsuid and a non-zero lsgid.
                if (!string.IsNullOrEmpty(lsuid) && lsgid != 0)
                {
                    inputObj.Add("lsuid", JsonValue.CreateStringValue(lsuid));
                    inputObj.Add("lsgid", JsonValue.CreateNumberValue(lsgid));
                }
            }

            return inputObj;
        }
    }
}
