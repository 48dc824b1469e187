using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
