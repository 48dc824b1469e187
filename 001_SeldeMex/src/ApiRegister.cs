/*
 * Performs the "register" call and, on success, sets up the session on the instance the same way
 * ApiLogin does. The request always carries login_id, password, a fixed av and mt 1. The token
 * block and the lsuid/lsgid pair follow the same conditions as in login. On200Ok takes the user id
 * from the loginId sent, not from the reply.
 */
using System.Runtime.CompilerServices;
using Microsoft.WindowsAzure.MobileServices;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiRegister : ApiBase
    {
        public string loginId;
        public string password;
        private int mt;
        private string senderId;
        public string token;
        public string lsuid;
        public int lsgid;
        private Instance _inst;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiRegister(Instance inst) : base(inst)
        {
            ApiName = "register";

            _inst = inst;
            mt = 1;
            senderId = _inst.ID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            var inputObj = new JsonObject();

            inputObj.Add("login_id", JsonValue.CreateStringValue(loginId));
            inputObj.Add("password", JsonValue.CreateStringValue(password));
            // av is hard-coded to 22 here. ApiLogin and ApiInitRegistration send a caller-set av
            // instead.
            inputObj.Add("av", JsonValue.CreateNumberValue(22));
            inputObj.Add("mt", JsonValue.CreateNumberValue(mt));

            if (!string.IsNullOrEmpty(token))
            {
               // xmpp_client_id goes out only alongside a token, so without a token this call
               // sends no client id.
               inputObj.Add("xmpp_client_id", JsonValue.CreateStringValue(senderId));
               inputObj.Add("token", JsonValue.CreateStringValue(token));
                // Both lsuid (non-empty) and lsgid (non-zero) must be set for either to be sent.
                if (!string.IsNullOrEmpty(lsuid) && lsgid != 0)
                {
                    inputObj.Add("lsuid", JsonValue.CreateStringValue(lsuid));
                    inputObj.Add("lsgid", JsonValue.CreateNumberValue(lsgid));
                }
            }
            return inputObj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            // err_code falls back to 0 when AsInteger gives null.
            var errCode = Result.Get("err_code").AsInteger() ?? 0;

            // The uid passed to InitSession is loginId lowercased, so "AbC" becomes "abc". loginId
            // must be non-null here or ToLower throws.
            _inst.InitSession(Result.Get("access_token").AsString(), Result.Get("token").AsString(),
                Result.Get("xmpp_token").AsString(), Result.Get("xmpp_domain").AsString(), loginId.ToLower(), errCode, Result.Get("pa_id").AsString());
            var appServiceRootUrl = Result.Get("mobile_service_url").AsString();
            // Each optional reply field below becomes "" when missing or empty, so the instance
            // properties never receive null.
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

            var updateRequiredMessage = Result.Get("update_required_message").AsString(); ;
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
            // The push version preference changes only when the reply has one.
            if (!string.IsNullOrEmpty(pushNotificationVersion))
            {
                Global.SetStringPreference("common", "push_notification_version", pushNotificationVersion);
            }
            // The register-for-push flag is cleared after every successful registration, whether
            // or not a version was returned.
            Global.SetRegisterForPushNotification(false);

            return 200;
        }
    }
}
