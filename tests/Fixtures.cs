using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Runtime;
using net.syronix.globalboard;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The replacement server as its own process on 127.0.0.1; its first line names the two
	/// settings, later lines are the codes it "mails".
	/// </summary>
	public sealed class ServerProcess : IDisposable
	{
		public readonly string ApiRoot;
		public readonly string StorageRoot;
		readonly Process process;
		readonly List<string> lines = new List<string>();

		public ServerProcess()
		{
			var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Server.dll") + "\" --port 0")
			{
				RedirectStandardOutput = true,
				UseShellExecute = false
			};
			// The web host logs each request it starts, so a test can see which calls were made.
			psi.Environment["Logging__LogLevel__Microsoft.AspNetCore.Hosting.Diagnostics"] = "Information";
			process = Process.Start(psi);
			foreach (string part in process.StandardOutput.ReadLine().Split(' '))
			{
				if (part.StartsWith("GB_APPSERVICE_ROOT="))
					ApiRoot = part.Substring("GB_APPSERVICE_ROOT=".Length);
				else if (part.StartsWith("GB_STORAGE_ROOT="))
					StorageRoot = part.Substring("GB_STORAGE_ROOT=".Length);
			}
			new Thread(() => {
				string line;
				while ((line = process.StandardOutput.ReadLine()) != null)
					lock (lines) lines.Add(line);
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// The last word of the newest output line that contains text, waiting for it a while.
		/// </summary>
		public string LastWordOfLine(string text)
		{
			for (int i = 0; i < 100; i++)
			{
				lock (lines)
				{
					string line = lines.LastOrDefault(l => l.Contains(text));
					if (line != null)
						return line.Split(' ').Last();
				}
				Thread.Sleep(50);
			}
			throw new TimeoutException(text);
		}

		/// <summary>
		/// How many requests to the API route have been made so far.
		/// </summary>
		public int Requests(string route)
		{
			lock (lines)
				return lines.Count(l => l.Contains("Request starting") && l.Contains(" " + ApiRoot + route + " "));
		}

		public void Dispose()
		{
			process.Kill(true);
		}
	}

	/// <summary>
	/// One server and the app booted in this process on the stand-in phone, as the device boots it.
	/// </summary>
	public sealed class PhoneFixture : IDisposable
	{
		public readonly ServerProcess Server = new ServerProcess();

		public PhoneFixture()
		{
			Environment.SetEnvironmentVariable("GB_APPSERVICE_ROOT", Server.ApiRoot);
			Environment.SetEnvironmentVariable("GB_STORAGE_ROOT", Server.StorageRoot);
			Phone.DataDir = Path.Combine(Path.GetTempPath(), "gb-tests-" + Guid.NewGuid().ToString("N"));
			Phone.Boot(typeof(MainApp));
		}

		public void Dispose()
		{
			Server.Dispose();
		}
	}

	[CollectionDefinition("phone")]
	public class PhoneCollection : ICollectionFixture<PhoneFixture>
	{
	}
}

namespace Tests
{
	/// <summary>
	/// Accounts, phones, boards and files for the job tests.
	/// </summary>
	static class Jobs
	{
		public const string Password = "pass1234";

		public static string NewId(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

		public static string NewEmail(string prefix = "u") => NewId(prefix) + "@mail.com";

		public static string NewDataDir() => Path.Combine(Path.GetTempPath(), NewId("gb-device-"));

		/// <summary>Opens the link of the verification mail the server wrote for the email.</summary>
		public static void OpenConfirmLink(ServerProcess server, string email)
		{
			string link = server.LastWordOfLine("Verification code for " + email + ":").TrimEnd(')');
			using (var http = new HttpClient())
				Assert.Equal(HttpStatusCode.OK, http.GetAsync(link).Result.StatusCode);
		}

		/// <summary>A registered and confirmed user, signed in on an Instance of this process unless told not to.</summary>
		public static SeldeMex.Instance NewUser(ServerProcess server, out string email, bool signIn = true)
		{
			var inst = new SeldeMex.Instance((SeldeMex.MainApplication)Phone.Application);
			email = NewEmail();
			Assert.Equal(200, new SeldeMex.ApiRegister(inst) { loginId = email, password = Password }.Execute(null));
			OpenConfirmLink(server, email);
			if (signIn)
				Assert.Equal(200, new SeldeMex.ApiCustomLogin(inst) { loginId = email, password = Password, av = 22 }.Execute(inst.WebRequestUI));
			return inst;
		}

		/// <summary>A phone with the data folder given, signed in as the user, on the home screen.</summary>
		public static Device SignIn(ServerProcess server, string email, string data)
		{
			var device = new Device(data, server);
			device.Send("allow");
			device.Send("tap btn_got_it");
			device.Send("tap btn_signin_email");
			device.Send("type tv_email " + email);
			device.Send("type tv_password " + Password);
			Expect(device, "tap btn_login", "activity HomeTab");
			return device;
		}

		/// <summary>A new user's new phone on the home screen.</summary>
		public static Device SignedIn(ServerProcess server, out string email, out string data)
		{
			NewUser(server, out email, false);
			data = NewDataDir();
			return SignIn(server, email, data);
		}

		/// <summary>A new user's new phone on the home screen.</summary>
		public static Device SignedIn(ServerProcess server) => SignedIn(server, out _, out _);

		/// <summary>The answer to the command once shown accepts it; the phone is given some seconds more, half a second at a time.</summary>
		public static string Awaited(Device device, string command, Func<string, bool> shown, int seconds = 20)
		{
			string screen = device.Send(command);
			for (int i = 0; i < 2 * seconds && !shown(screen); i++)
				screen = device.Send("wait 0.5");
			return screen;
		}

		/// <summary>The answer to the command once it shows the text, checked to show it.</summary>
		public static string Expect(Device device, string command, string text)
		{
			string screen = Awaited(device, command, s => s.Contains(text));
			Assert.Contains(text, screen);
			return screen;
		}

		/// <summary>Whether the condition holds, asked again for some seconds until it does.</summary>
		public static bool Eventually(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
				Thread.Sleep(100);
			return condition();
		}

		/// <summary>Creates a board on the phone and answers "Later"; returns the success dialog.</summary>
		public static string CreateBoard(Device device, string id, bool isPrivate = false)
		{
			device.Send("choose mnuNewBoard");
			device.Send("type create_board_tvBoardId " + id);
			if (isPrivate)
				device.Send("tap create_board_rbPrivate");
			string created = Expect(device, "tap create_button", "dialog \"Board created successfully.\"");
			Assert.Contains("activity HomeTab", device.Send("dialog negative"));
			return created;
		}

		/// <summary>The signed-in user's database on the phone with the data folder given.</summary>
		public static SQLite.SQLiteConnection Database(string data) =>
			new SQLite.SQLiteConnection(Directory.GetFiles(data, "*gbv1.db3", SearchOption.AllDirectories).Single(f => !f.EndsWith("defaultgbv1.db3")));

		/// <summary>The row of the list line that holds text, -1 if none.</summary>
		public static int RowOf(string screen, string text)
		{
			int row = -1;
			foreach (string line in screen.Split('\n'))
			{
				Match m = Regex.Match(line, @"^\s+row (\d+)$");
				if (m.Success)
					row = int.Parse(m.Groups[1].Value);
				else if (line.Contains(text))
					return row;
			}
			return -1;
		}

		/// <summary>Sends the command, then goes in the file picker from its root folder by folder down to the given one.</summary>
		public static string Browse(Device device, string command, string folder)
		{
			string screen = device.Send(command);
			foreach (string name in folder.Split('/', StringSplitOptions.RemoveEmptyEntries))
				screen = device.Send("tap list " + RowOf(screen, "fileName TextView \"" + name + "\""));
			return screen;
		}

		/// <summary>A blank PNG of the size at the path.</summary>
		public static void WritePng(string path, int width, int height)
		{
			using (var bmp = Android.Graphics.Bitmap.CreateBitmap(width, height, Android.Graphics.Bitmap.Config.Argb8888))
			using (var file = File.Create(path))
				bmp.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, file);
		}
	}
}
