// Replacement of the backend server (not the real backend): accounts, sessions, push tokens and mobile linking.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using SeldeMex;
using WindowsCE;

namespace BackendReplacement
{
	static class RoutesAccount
	{
		static readonly string KLoginId = NLS.Get("apiInputLoginId");
		static readonly string KUserId = NLS.Get("apiInputUserId");
		static readonly string KPassword = NLS.Get("apiInputPassword");
		static readonly string KAv = NLS.Get("apiInputAv");
		static readonly string KToken = NLS.Get("apiInputToken");
		static readonly string KOldPassword = NLS.Get("apiInputOldPassword");
		static readonly string KNewPassword = NLS.Get("apiInputNewPassword");
		static readonly string KV3 = NLS.Get("apiInputV3");

		public static void Map(Dictionary<string, Route> r)
		{
			// The login family authenticates by its body and never answers 401 (a stale token may come along).
			r["altLogin"] = Route.Open(AltLogin);
			r["login"] = Route.Open(Login);
			r["register"] = Route.Open(Register);
			r["initRegistration"] = Route.Open(InitRegistration);
			r[NLS.Get("apiResendVerificationCode")] = Route.Open(ResendVerificationCode);
			r[NLS.Get("apiSendAccountPassword")] = Route.Open(SendAccountPassword);
			r[NLS.Get("apiRelogin")] = Route.Open(Relogin);
			r["logout"] = Route.Open(Logout);
			r[NLS.Get("apiTest")] = Route.Open(q => Reply.Ok());
			r["AdHocFix_1_2_3"] = Route.Open(q => Reply.Ok());

			r[NLS.Get("apiResetPassword")] = Route.Auth(ResetPassword);
			r[NLS.Get("apiRegisterForPushNotification")] = Route.Auth(RegisterForPush);
			r[Global.ApiGenerateMobileLinkOtp] = Route.Auth(GenerateMobileLinkOtp);
			r[NLS.Get("apiResendMobileLinkOtp")] = Route.Auth(ResendMobileLinkOtp);
			r["linkUserMobile"] = Route.Auth(LinkUserMobile);
			r[NLS.Get("apiRemoveUserMobile")] = Route.Auth(RemoveUserMobile);
		}

		static bool OldApp(double? av) => av != null && av.Value < Store.MinAppVersion;

		static bool ValidEmail(string e) => e != null && Global.IsEmailValid(e);

		static bool ValidPassword(string p) => p != null && Global.IsPasswordValid(p);

		/// <summary>The answer of login and register (their own key names).</summary>
		static Reply SessionReply(Req q, User u)
		{
			var s = q.S.OpenSession(u, q.Inst);
			return Reply.Ok(new JsonObject
			{
				["access_token"] = u.Id,
				["token"] = s.Token,
				["xmpp_token"] = u.Id,
				["xmpp_domain"] = u.ReloginSecret,
				["uid"] = u.Email,
				["err_code"] = u.GroupId,
				["pa_id"] = u.Mobile,
				["mobile_service_url"] = "",
				["excluded_service_ids"] = "",
				["update_required_message"] = "",
				["feedback_ids"] = "",
				["push_notification_version"] = "",
			});
		}

		static Reply AltLogin(Req q)
		{
			if (OldApp(q.Num("av")))
			{
				return Reply.Code(280);
			}
			var u = q.S.UserByEmail(q.Str("loginId"));
			if (u == null || u.Password != q.Str("password"))
			{
				return Reply.Code(273);
			}
			if (!u.Verified)
			{
				return Reply.Code(272);
			}
			var s = q.S.OpenSession(u, q.Inst);
			q.S.SetPushToken(u, q.Str("instId"), q.Str("token"));
			return Reply.Ok(new JsonObject
			{
				["userId"] = u.Id,
				["userDn"] = s.Token,
				["boardId"] = u.Id,
				["boardDn"] = u.ReloginSecret,
				["profile"] = u.Mobile,
				["syncInterval"] = u.GroupId,
				["asru"] = "",
				["eids"] = "",
				["umsg"] = "",
				["fids"] = "",
				["appIDs"] = "",
			});
		}

		/// <summary>Carries no credentials: only a known session token logs in again.</summary>
		static Reply Login(Req q)
		{
			if (OldApp(q.Num("av")))
			{
				return Reply.Code(280);
			}
			if (q.User == null)
			{
				return Reply.Code(273);
			}
			q.S.SetPushToken(q.User, q.Str("xmpp_client_id"), q.Str("token"));
			return SessionReply(q, q.User);
		}

		/// <summary>
		/// Finishes a registration begun by initRegistration, the mailed code coming as the password
		/// (273 for a wrong one), or creates the account, which stays unverified until its mailed
		/// link is opened; both open a session.
		/// </summary>
		static Reply Register(Req q)
		{
			if (OldApp(q.Num("av")))
			{
				return Reply.Code(280);
			}
			string email = q.Str("login_id")?.Trim().ToLowerInvariant();
			string password = q.Str("password");
			var u = q.S.UserByEmail(email);
			if (u != null && !u.Verified)
			{
				if (!q.S.VerifyAccount(email, password))
				{
					return Reply.Code(273);
				}
			}
			else
			{
				if (!ValidEmail(email) || !ValidPassword(password))
				{
					return Reply.Code(271);
				}
				if (u != null)
				{
					return Reply.Code(274);
				}
				u = q.S.AddUser(email, password);
				q.S.SendVerificationCode(u);
			}
			q.S.SetPushToken(u, q.Str("xmpp_client_id"), q.Str("token"));
			return SessionReply(q, u);
		}

		static Reply InitRegistration(Req q)
		{
			if (OldApp(q.Num("av")))
			{
				return Reply.Code(280);
			}
			string email = q.Str("login_id")?.Trim().ToLowerInvariant();
			string password = q.Str("password");
			if (!ValidEmail(email) || !ValidPassword(password))
			{
				return Reply.Code(271);
			}
			var u = q.S.UserByEmail(email);
			if (u != null && u.Verified)
			{
				return Reply.Code(274);
			}
			if (u == null)
			{
				u = q.S.AddUser(email, password);
			}
			u.Password = password;
			q.S.SendVerificationCode(u);
			return Reply.Ok();
		}

		static Reply ResendVerificationCode(Req q)
		{
			var u = q.S.UserByEmail(q.Str(KLoginId));
			if (u == null || u.Verified)
			{
				return Reply.Code(273);
			}
			q.S.SendVerificationCode(u);
			return Reply.Ok();
		}

		/// <summary>Forgot password: a new password is set and "mailed".</summary>
		static Reply SendAccountPassword(Req q)
		{
			var u = q.S.UserByEmail(q.Str(KLoginId));
			if (u == null)
			{
				return Reply.Code(273);
			}
			u.Password = Store.NewPassword();
			Store.Print("New password for " + u.Email + ": " + u.Password);
			return Reply.Ok();
		}

		/// <summary>Automatic re-login by user id and the re-login secret (or the password, which the client sends after a change).</summary>
		static Reply Relogin(Req q)
		{
			string id = q.Str(KLoginId);
			var u = q.S.UserById(id) ?? q.S.UserByEmail(id);
			string password = q.Str(KPassword);
			if (u == null || string.IsNullOrEmpty(password) || (password != u.Password && password != u.ReloginSecret))
			{
				return Reply.Code(273);
			}
			if (!u.Verified)
			{
				return Reply.Code(272);
			}
			if (OldApp(q.Num(KAv)))
			{
				return Reply.Code(280);
			}
			q.S.SetPushToken(u, q.Str(KUserId), q.Str(KToken));
			var s = q.S.OpenSession(u, q.Inst);
			return Reply.Ok(new JsonObject
			{
				[KUserId] = u.Id,
				[KToken] = s.Token,
				[NLS.Get("apiUpdateAppServiceRootUrl")] = "",
				[NLS.Get("apiUpdateExcludedServiceIDs")] = "",
				[NLS.Get("apiUpdateUpdateRequiredMessage")] = "",
				[NLS.Get("apiUpdateFeedbackIDs")] = "",
				[NLS.Get("apiRegisterVideoChannelIDs")] = "",
			});
		}

		/// <summary>Ends the installation's sessions and push registration; idempotent.</summary>
		static Reply Logout(Req q)
		{
			if (q.User != null)
			{
				string inst = q.Str("xmpp_client_id") ?? q.Inst;
				foreach (var s in q.S.Sessions.Values.Where(s => s.UserId == q.User.Id && (s.Token == q.Token || s.Inst == inst)).ToList())
				{
					q.S.Sessions.Remove(s.Token);
				}
				if (!string.IsNullOrEmpty(inst))
				{
					q.User.PushTokens.Remove(inst);
				}
			}
			return Reply.Ok();
		}

		/// <summary>Password change.</summary>
		static Reply ResetPassword(Req q)
		{
			string oldPassword = q.Str(KOldPassword);
			string newPassword = q.Str(KNewPassword);
			if (!Store.RequestSigned(q.Str(KV3), q.User.Id + "resetPassword" + oldPassword + newPassword))
			{
				return Reply.Code(271);
			}
			if (oldPassword != q.User.Password)
			{
				return Reply.Code(272);
			}
			if (!ValidPassword(newPassword) || newPassword == oldPassword)
			{
				return Reply.Code(274);
			}
			q.User.Password = newPassword;
			return Reply.Ok();
		}

		static Reply RegisterForPush(Req q)
		{
			string inst = q.Str(KUserId);
			string token = q.Str(KToken);
			if (string.IsNullOrEmpty(inst) || string.IsNullOrEmpty(token))
			{
				return Reply.Code(271);
			}
			q.S.SetPushToken(q.User, inst, token);
			return Reply.Ok();
		}

		static Reply GenerateMobileLinkOtp(Req q)
		{
			string mobile = q.Str("mobile");
			if (mobile == null || !Regex.IsMatch(mobile, "^[0-9]{10}$"))
			{
				return Reply.Code(271);
			}
			if (!Store.RequestSigned(q.Str("requestId"), q.User.Id + "-mobileLinkOtpRequest"))
			{
				return Reply.Code(271);
			}
			var u = q.User;
			u.PendingMobile = mobile;
			u.MobileOtp = Store.Digits(6);
			u.MobileOtpExpiry = DateTime.UtcNow + Store.MobileOtpLifetime;
			Store.Print("OTP for " + mobile + ": " + u.MobileOtp);
			bool linked = q.S.Users.Values.Any(o => o != u && o.Mobile == mobile);
			return Reply.Ok(new JsonObject { ["linked"] = linked });
		}

		static Reply ResendMobileLinkOtp(Req q)
		{
			var u = q.User;
			if (!Store.RequestSigned(q.Str(KV3), u.Id + "resendMobileLinkOtp"))
			{
				return Reply.Code(271);
			}
			string mobile = q.Str("m");
			if (u.MobileOtp == null || (!string.IsNullOrEmpty(mobile) && mobile != u.PendingMobile))
			{
				return Reply.Code(273);
			}
			u.MobileOtpExpiry = DateTime.UtcNow + Store.MobileOtpLifetime;
			Store.Print("OTP for " + u.PendingMobile + ": " + u.MobileOtp);
			return Reply.Ok();
		}

		/// <summary>Links the pending mobile; a number linked elsewhere moves here (that user gets "LK").</summary>
		static Reply LinkUserMobile(Req q)
		{
			var u = q.User;
			string otp = q.Str("otp");
			if (u.MobileOtp == null || string.IsNullOrEmpty(otp) || otp != u.MobileOtp || u.MobileOtpExpiry < DateTime.UtcNow)
			{
				return Reply.Code(273);
			}
			string mobile = u.PendingMobile;
			foreach (var other in q.S.Users.Values.Where(o => o != u && o.Mobile == mobile))
			{
				other.Mobile = "";
				q.S.Emit(other.Id, "LK");
			}
			u.Mobile = mobile;
			u.PendingMobile = null;
			u.MobileOtp = null;
			q.S.Emit(u.Id, "UL", mobile);
			return Reply.Ok(new JsonObject { ["pa_id"] = mobile });
		}

		static Reply RemoveUserMobile(Req q)
		{
			var u = q.User;
			if (!string.IsNullOrEmpty(u.Mobile))
			{
				u.Mobile = "";
				q.S.Emit(u.Id, "LD");
			}
			return Reply.Ok();
		}
	}
}
