using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The device program with the app, driven by typed commands as a person drives it.
	/// </summary>
	public sealed class Device : IDisposable
	{
		readonly Process process;
		public readonly string Boot;

		public Device(string dataDir, ServerProcess server)
		{
			// The device program runs on its own data folder, so every test and every restart gets
			// a separate phone.
			var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Device.dll") + "\" --settle 1 --data \"" + dataDir + "\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false
			};
			// The app reads both roots from the environment, which points it at this test's
			// server.
			psi.Environment["GB_APPSERVICE_ROOT"] = server.ApiRoot;
			psi.Environment["GB_STORAGE_ROOT"] = server.StorageRoot;
			process = Process.Start(psi);
			// Standard error is redirected, so it is read and discarded to keep a full pipe from
			// stalling the device.
			process.ErrorDataReceived += (s, e) => { };
			process.BeginErrorReadLine();
			// The first answer, the screen right after start, is kept for the tests.
			Boot = ReadAnswer();
		}

		public string Send(string command)
		{
			process.StandardInput.WriteLine(command);
			return ReadAnswer();
		}

		/// <summary>
		/// An answer is every line up to an empty line, or up to the end of output once the device
		/// has exited. Each command must get exactly one such block, or later answers shift.
		/// </summary>
		string ReadAnswer()
		{
			var answer = new StringBuilder();
			string line;
			while ((line = process.StandardOutput.ReadLine()) != null && line != "")
				answer.AppendLine(line);
			return answer.ToString();
		}

		public void Dispose()
		{
			// Closing input ends the device's command loop. After 10 seconds the whole process
			// tree is killed.
			process.StandardInput.Close();
			if (!process.WaitForExit(10000))
				process.Kill(true);
		}
	}

	[Collection("phone")]
	public class AppJobTests
	{
		readonly PhoneFixture phone;

		public AppJobTests(PhoneFixture phone)
		{
			this.phone = phone;
		}

		[Fact]
		public void StartAsksForStorageOnceAndRoutesByStoredState()
		{
			string data = Jobs.NewDataDir();
			using (var device = new Device(data, phone.Server))
			{
				Assert.Contains("permission android.permission.WRITE_EXTERNAL_STORAGE", device.Boot);
				// Denying closes the app, and the next start on the same data is answered with
				// allow.
				string denied = device.Send("deny");
				Assert.Contains("app closed", denied);
				Assert.Contains("toast \"Permission denied. App will not start.\"", denied);
			}
			using (var device = new Device(data, phone.Server))
			{
				// The answer's second line is the activity that follows the permission.
				Assert.StartsWith("activity Introduction", device.Send("allow").Split('\n')[1]);
			}
			using (var device = new Device(data, phone.Server))
			{
				// Once allowed, the start goes straight to the introduction without asking.
				Assert.StartsWith("activity Introduction", device.Boot);
				device.Send("tap btn_got_it");
			}
			using (var device = new Device(data, phone.Server))
			{
				// Got it is stored, so later starts skip the introduction.
				Assert.StartsWith("activity LoginOptions", device.Boot);
			}
		}

		[Fact]
		public void SignedInUserStartsOnTheHomeScreen()
		{
			Jobs.NewUser(phone.Server, out string email, false);
			string data = Jobs.NewDataDir();
			using (var device = new Device(data, phone.Server))
			{
				device.Send("allow");
				device.Send("tap btn_got_it");
				device.Send("tap btn_signin_email");
				device.Send("type tv_email " + email);
				device.Send("type tv_password wrong1");
				Assert.Contains("toast \"Invalid email and/or password, please try again.\"", device.Send("tap btn_login"));
				device.Send("type tv_password pass1234");
				// The go key on the password field logs in like tapping btn_login.
				Assert.Contains("activity HomeTab", device.Send("key tv_password go"));
			}
			using (var device = new Device(data, phone.Server))
			{
				Assert.StartsWith("activity HomeTab", device.Boot);
			}
		}

		[Fact]
		public void IntroductionIsDismissedForGoodAndLinksToTheLegalPage()
		{
			using (var device = new Device(Jobs.NewDataDir(), phone.Server))
			{
				device.Send("allow");
				Assert.Contains("browser http://vendor.example/products/global-board/legal-information/", device.Send("tap tv_legal_info"));
				Assert.Contains("activity Introduction", device.Send("back"));
				Assert.Contains("activity LoginOptions", device.Send("tap btn_got_it"));
			}
		}

		[Fact]
		public void LoginOptionsLeadToLoginAndRegister()
		{
			using (var device = new Device(Jobs.NewDataDir(), phone.Server))
			{
				device.Send("allow");
				device.Send("tap btn_got_it");
				Assert.Contains("activity Register", device.Send("tap btn_register"));
				Assert.Contains("activity LoginOptions", device.Send("back"));
				string login = device.Send("tap btn_signin_email");
				Assert.Contains("activity Login", login);
				Assert.Contains("tv_email EditText", login);
				Assert.Contains("activity LoginOptions", device.Send("choose up"));
			}
		}
	}
}
