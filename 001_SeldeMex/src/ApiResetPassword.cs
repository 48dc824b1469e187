/*
 * Changes the account password. The caller sets the old and new passwords, GetJsonInput sends both
 * plus a v3 value derived from them, and On200Ok records the new password for the logged-in user
 * through Global.ResetPassword.
 */
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiResetPassword : ApiBase
    {
        public string oldPassword;
        public string newPassword;

        string getParams3;
        Instance inst;

        public ApiResetPassword(Instance inst)
            : base(inst)
        {
            this.inst = inst;
            ApiName = WindowsCE.NLS.Get("apiResetPassword"); //"ResetPassword";
        }

        public override JsonObject GetJsonInput()
        {
            JsonObject v = new JsonObject();

            v.Add(WindowsCE.NLS.Get("apiInputOldPassword"), JsonValue.CreateStringValue(oldPassword)); //"oldPassword"
            v.Add(WindowsCE.NLS.Get("apiInputNewPassword"), JsonValue.CreateStringValue(newPassword)); //"newPassword

            // parameter @v3
            getParams3 = Global.GetRequestParameters3_av22(inst.LoggedInUserId + "resetPassword" + oldPassword + newPassword);
            // The v3 input joins the user ID, a constant operation name, the old password and the
            // new password in that order, with no separators. Changing the order changes the value
            // sent. The field is omitted when the result is empty.
            if (!string.IsNullOrEmpty(getParams3))
            {
                v.Add(WindowsCE.NLS.Get("apiInputV3"), JsonValue.CreateStringValue(getParams3));  // "v3"
            }

            return v;
        }

        public override int On200Ok(DAL dal)
        {
            Global.ResetPassword(inst.LoggedInUserId, newPassword);
            return 200;
        }
    }
}
