using System;
using System.IO;
using System.Net;
using System.Net.Http;
using net.syronix.globalboard;
using SeldeMex;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The account jobs: register and verify, where a start leads, forgot password, relogin and the push token.
	/// </summary>
	[Collection("phone")]
	public class AccountJobTests
	{
		readonly PhoneFixture phone;

		public AccountJobTests(PhoneFixture phone)
		{
			this.phone = phone;
		}

		/// <summary>The newest mailed verification code, once it differs from the one given.</summary>
		string MailedCode(string email, string old = null)
		{
			string code = old;
			// Polls until the last word of the newest "Verification code for" line yields a code
			// other than old. A word such as "code=123456)" gives 123456. With old null, the first
			// code found is taken.
			Jobs.Eventually(() => (code = phone.Server.LastWordOfLine("Verification code for " + email + ":").TrimEnd(')').Split("code=")[1]) != old);
			return code;
		}

		static Device Registering(string data, ServerProcess server, string email)
		{
			var device = new Device(data, server);
			device.Send("allow");
			device.Send("tap btn_got_it");
			device.Send("tap btn_register");
			device.Send("type tv_email " + email);
			return device;
		}

		[Fact]
		public void RegistrationIsVerifiedByTheMailedCode()
		{
			string email = Jobs.NewEmail();
			using (var device = Registering(Jobs.NewDataDir(), phone.Server, email))
			{
				// Registering typed only the email, so this first tap has no password and must be
				// refused.
				Assert.Contains("toast \"Invalid password, please re-enter.\"", device.Send("tap btn_register"));
				device.Send("type tv_password pass1234");
				Jobs.Expect(device, "tap btn_register", "activity Verification");
				string code = MailedCode(email);
				// This code always differs from the mailed one: 111111, or 222222 when 111111 was
				// mailed.
				device.Send("type tv_code " + (code == "111111" ? "222222" : "111111"));
				Jobs.Expect(device, "tap btn_verify", "toast \"Wrong verification code, please try again.\"");
				Jobs.Expect(device, "tap tv_resend", "toast \"A new verification code has been mailed.\"");
				// Waits for the resent code to differ from the first, so the stale one is never
				// retyped.
				device.Send("type tv_code " + MailedCode(email, code));
				Jobs.Expect(device, "tap btn_verify", "activity HomeTab");
			}
		}

		[Fact]
		public void StartLeadsAnUnverifiedUserToVerification()
		{
			string email = Jobs.NewEmail();
			string data = Jobs.NewDataDir();
			using (var device = Registering(data, phone.Server, email))
			{
				device.Send("type tv_password pass1234");
				Jobs.Expect(device, "tap btn_register", "activity Verification");
			}
			// A new Device on the same data is a restart, and the stored unverified state must
			// lead back to Verification.
			using (var device = new Device(data, phone.Server))
			{
				Assert.StartsWith("activity Verification", device.Boot);
				device.Send("type tv_code " + MailedCode(email));
				Jobs.Expect(device, "tap btn_verify", "activity HomeTab");
			}
		}

		[Fact]
		public void ForgottenPasswordIsReplacedByAMailedOne()
		{
			Jobs.NewUser(phone.Server, out string email, false);
			using (var device = new Device(Jobs.NewDataDir(), phone.Server))
			{
				device.Send("allow");
				device.Send("tap btn_got_it");
				device.Send("tap btn_signin_email");
				device.Send("tap tv_forgot");
				device.Send("type tv_email " + Jobs.NewEmail());
				Jobs.Expect(device, "tap btn_send", "toast \"No account uses this email.\"");
				device.Send("type tv_email " + email);
				Jobs.Expect(device, "tap btn_send", "toast \"A new password has been mailed to you.\"");
				device.Send("type tv_email " + email);
				device.Send("type tv_password " + phone.Server.LastWordOfLine("New password for " + email + ":"));
				Jobs.Expect(device, "tap btn_login", "activity HomeTab");
			}
		}

		[Fact]
		public void ExpiredSessionIsRenewedOnceAndARefusedReloginLogsOut()
		{
			using (Device device = Jobs.SignedIn(phone.Server, out string signedIn, out _))
			{
				// The session ends before the board is made, so creating the board must go through
				// a renewed session.
				Expire(signedIn);
				Jobs.CreateBoard(device, Jobs.NewId("b"));
			}

			// An account not verified yet gets a session but no relogin.
			var inst = MainApp.INST;
			string email = Jobs.NewEmail();
			Assert.Equal(200, new ApiRegister(inst) { loginId = email, password = "pass1234" }.Execute(null));
			Expire(email);
			Assert.Equal(401, new ApiRegisterForPushNotification(inst) { token = "t2" }.Execute(null));
			// The logout after the 401 happens later, so this waits for it. Eventually's result is
			// ignored here, so the next line asserts it.
			Jobs.Eventually(() => inst.LoggedInUserId == "");
			Assert.Equal("", inst.LoggedInUserId);
		}

		void Expire(string email)
		{
			using (var http = new HttpClient())
				Assert.Equal(HttpStatusCode.OK, http.GetAsync(phone.Server.ApiRoot + "expire?email=" + Uri.EscapeDataString(email)).Result.StatusCode);
		}

		[Fact]
		public void SignedInPhoneHandsItsPushTokenToTheServer()
		{
			// Disposing ends the device at once. The token in the device's data folder must match
			// the last one the server logged for this email.
			Jobs.SignedIn(phone.Server, out string email, out string data).Dispose();
			Assert.Equal(File.ReadAllText(Path.Combine(data, "system", "push-token")), phone.Server.LastWordOfLine("Push token for " + email + ":"));
		}
	}
}
