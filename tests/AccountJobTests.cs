using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using Android.Runtime;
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

		static string NewDataDir() => Path.Combine(Path.GetTempPath(), "gb-device-" + Guid.NewGuid().ToString("N"));

		static string NewEmail() => "acc" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@mail.com";

		/// <summary>The newest mailed verification code, once it differs from the one given.</summary>
		string MailedCode(string email, string old = null)
		{
			string code = old;
			for (int i = 0; i < 100 && code == old; i++, Thread.Sleep(50))
				code = phone.Server.LastWordOfLine("Verification code for " + email + ":").TrimEnd(')').Split("code=")[1];
			return code;
		}

		/// <summary>A confirmed account made through the library, as another phone would.</summary>
		string VerifiedUser(string password)
		{
			string email = NewEmail();
			var inst = new Instance((MainApplication)Phone.Application);
			Assert.Equal(200, new ApiRegister(inst) { loginId = email, password = password }.Execute(null));
			ServerApiTests.OpenConfirmLink(phone.Server, email);
			return email;
		}

		/// <summary>Sends the command and checks that the screen shows the text, waiting a while, as a server answer may come after the phone settled.</summary>
		static void Shows(Device device, string command, string text)
		{
			string answer = device.Send(command);
			for (int i = 0; i < 15 && !answer.Contains(text); i++)
				answer = device.Send("wait 1");
			Assert.Contains(text, answer);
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
			string email = NewEmail();
			using (var device = Registering(NewDataDir(), phone.Server, email))
			{
				Assert.Contains("toast \"Invalid password, please re-enter.\"", device.Send("tap btn_register"));
				device.Send("type tv_password pass1234");
				Shows(device, "tap btn_register", "activity Verification");
				string code = MailedCode(email);
				device.Send("type tv_code " + (code == "111111" ? "222222" : "111111"));
				Shows(device, "tap btn_verify", "toast \"Wrong verification code, please try again.\"");
				Shows(device, "tap tv_resend", "toast \"A new verification code has been mailed.\"");
				device.Send("type tv_code " + MailedCode(email, code));
				Shows(device, "tap btn_verify", "activity HomeTab");
			}
		}

		[Fact]
		public void StartLeadsAnUnverifiedUserToVerificationAndAVerifiedOneHome()
		{
			string email = NewEmail();
			string data = NewDataDir();
			using (var device = Registering(data, phone.Server, email))
			{
				device.Send("type tv_password pass1234");
				Shows(device, "tap btn_register", "activity Verification");
			}
			using (var device = new Device(data, phone.Server))
			{
				Assert.StartsWith("activity Verification", device.Boot);
				device.Send("type tv_code " + MailedCode(email));
				Shows(device, "tap btn_verify", "activity HomeTab");
			}
			using (var device = new Device(data, phone.Server))
			{
				Assert.StartsWith("activity HomeTab", device.Boot);
			}
		}

		[Fact]
		public void ForgottenPasswordIsReplacedByAMailedOne()
		{
			string email = VerifiedUser("pass1234");
			using (var device = new Device(NewDataDir(), phone.Server))
			{
				device.Send("allow");
				device.Send("tap btn_got_it");
				device.Send("tap btn_signin_email");
				device.Send("tap tv_forgot");
				device.Send("type tv_email " + NewEmail());
				Shows(device, "tap btn_send", "toast \"No account uses this email.\"");
				device.Send("type tv_email " + email);
				Shows(device, "tap btn_send", "toast \"A new password has been mailed to you.\"");
				device.Send("type tv_email " + email);
				device.Send("type tv_password " + phone.Server.LastWordOfLine("New password for " + email + ":"));
				Shows(device, "tap btn_login", "activity HomeTab");
			}
		}

		[Fact]
		public void ExpiredSessionIsRenewedOnceAndARefusedReloginLogsOut()
		{
			var inst = MainApp.INST;
			string email = VerifiedUser("pass1234");
			Assert.Equal(200, new ApiCustomLogin(inst) { loginId = email, password = "pass1234", av = 22 }.Execute(null));
			string token = inst.Token;
			Expire(email);
			Assert.Equal(200, new ApiRegisterForPushNotification(inst) { token = "t1" }.Execute(null));
			Assert.NotEqual(token, inst.Token);

			// An account not verified yet gets a session but no relogin.
			email = NewEmail();
			Assert.Equal(200, new ApiRegister(inst) { loginId = email, password = "pass1234" }.Execute(null));
			Expire(email);
			Assert.Equal(401, new ApiRegisterForPushNotification(inst) { token = "t2" }.Execute(null));
			for (int i = 0; i < 100 && inst.LoggedInUserId != ""; i++)
				Thread.Sleep(50);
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
			string email = VerifiedUser("pass1234");
			string data = NewDataDir();
			using (var device = new Device(data, phone.Server))
			{
				device.Send("allow");
				device.Send("tap btn_got_it");
				device.Send("tap btn_signin_email");
				device.Send("type tv_email " + email);
				device.Send("type tv_password pass1234");
				Shows(device, "tap btn_login", "activity HomeTab");
			}
			Assert.Equal(File.ReadAllText(Path.Combine(data, "system", "push-token")), phone.Server.LastWordOfLine("Push token for " + email + ":"));
		}
	}
}
