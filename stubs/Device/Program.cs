// Stand-in for the Android platform: the phone, a console program that installs and starts the app package and takes the user's input as typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Runtime;

namespace Device
{
	static class Program
	{
		const string Help = @"commands (one a line; each answer ends with an empty line):
  screen                      print the screen
  tap <id> [row]              touch a view; with a row: that row of the list <id>, or the view <id> in that row,
                              or else the row-th (from 0) of the views <id> on screen
  longtap <id> [row]          long-press (a list row's long press opens its context menu)
  type <id> <text>            replace the text of a field (""quoted"" keeps spaces, \n is a new line);
                              a seek bar takes a number
  key <id> [action]           the keyboard's action key on a field: go, done, next, send, search,
                              previous; without an action, the field's own (imeOptions)
  menu                        list the options menu (home = the Up button)
  choose <item id>            choose an item of the open context menu, else of the options menu;
                              home or up presses the Up button
  dialog <button>             press a dialog button: positive, negative or neutral
  back                        the back key
  allow | deny                answer the permission prompt
  page <pager id> <n>         swipe a pager to page n
  tab <n>                     touch tab n (from 0) of the action bar
  pull <id>                   pull down to refresh (the swipe-refresh layout around <id>)
  network on|off              switch the phone's network
  broadcast <action> [name=value ...]
                              send an ordered broadcast with those extras, as a debugging shell does
  notifications               list the notifications
  alarms                      list the alarms set
  open <id>                   tap notification <id>
  launch                      tap the app's launcher icon (starts it again once it closed)
  wait <seconds>              let that much phone time pass (timers and alarms due in it run),
                              then print the screen once background work is done
  help                        this text
  quit                        switch off (also at the end of the input)
lines starting with # are ignored.";

		static int settleMillis = 2000;

		static int Main(string[] args)
		{
			string appPath = null;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--data":
						Phone.DataDir = Path.GetFullPath(args[++i]);
						break;
					case "--app":
						appPath = Path.GetFullPath(args[++i]);
						break;
					case "--settle":
						settleMillis = (int)(double.Parse(args[++i], CultureInfo.InvariantCulture) * 1000);
						break;
					case "--help":
						Console.WriteLine("Device [--data <dir>] [--app <app assembly>] [--settle <seconds>]");
						Console.WriteLine("The data dir defaults to $GB_DEVICE_DIR, else a folder in the temp dir.");
						Console.WriteLine(Help);
						return 0;
					default:
						Console.Error.WriteLine("unknown option " + args[i]);
						return 2;
				}
			}
			Console.OutputEncoding = Encoding.UTF8;
			Type applicationType;
			Assembly app = FindAppPackage(appPath, out applicationType);
			if (app == null)
			{
				Console.Error.WriteLine("no app package ([Application] class) found");
				return 2;
			}
			// A phone that already holds the app's data is being switched on again: the app is told the boot completed.
			bool installed = Directory.Exists(Path.Combine(Phone.DataDir, "shared_prefs"));
			Phone.Install(app);
			Phone.Boot(applicationType);
			if (installed)
			{
				Phone.BootCompleted();
			}
			Type launcher = Phone.MainLauncherActivity;
			if (launcher == null)
			{
				Console.Error.WriteLine("the package has no activity with MainLauncher = true");
				return 2;
			}
			Phone.Launch(launcher);
			PrintScreen();
			bool echo = Console.IsInputRedirected;
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
				{
					continue;
				}
				if (echo)
				{
					Console.WriteLine("> " + line);
				}
				if (!Execute(line))
				{
					break;
				}
				Console.Out.Flush();
			}
			Console.Out.Flush();
			System.Environment.Exit(0);
			return 0;
		}

		/// <summary>The given assembly, or the one beside this program that holds an [Application] class.</summary>
		static Assembly FindAppPackage(string path, out Type applicationType)
		{
			IEnumerable<string> candidates = path != null
				? new[] { path }
				: Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Where(f => !IsPlatformFile(Path.GetFileName(f)));
			foreach (string file in candidates)
			{
				Assembly assembly;
				try
				{
					assembly = Assembly.LoadFrom(file);
					if (!assembly.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android"))
					{
						continue;
					}
					applicationType = assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t));
				}
				catch (Exception e) when (e is BadImageFormatException || e is ReflectionTypeLoadException || e is FileLoadException)
				{
					continue;
				}
				if (applicationType != null)
				{
					return assembly;
				}
			}
			applicationType = null;
			return null;
		}

		static bool IsPlatformFile(string name)
		{
			return name.StartsWith("System.", StringComparison.Ordinal) || name.StartsWith("Microsoft.", StringComparison.Ordinal)
				|| name == "Mono.Android.dll" || name == "Device.dll";
		}

		static void PrintScreen()
		{
			Print(Phone.DescribeScreen);
		}

		/// <summary>Once the phone is idle, what it shows, then the empty line that ends an answer.</summary>
		static void Print(Func<string> describe)
		{
			Phone.WaitForIdle(settleMillis);
			Console.WriteLine(describe());
			Console.WriteLine();
		}

		static void Answer(string error)
		{
			if (error != null)
			{
				Console.WriteLine("error: " + error);
				Console.WriteLine();
				return;
			}
			PrintScreen();
		}

		static int? Number(string text)
		{
			int value;
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
		}

		/// <summary>"quoted text" with \" \\ \n \t escapes, else the text as typed.</summary>
		static string Unquote(string text)
		{
			if (text.Length < 2 || text[0] != '"' || text[text.Length - 1] != '"')
			{
				return text.Replace("\\n", "\n");
			}
			var result = new StringBuilder();
			for (int i = 1; i < text.Length - 1; i++)
			{
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length - 1)
				{
					char next = text[++i];
					result.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
				}
				else
				{
					result.Append(c);
				}
			}
			return result.ToString();
		}

		static bool Execute(string line)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string command = words[0].ToLowerInvariant();
			string Arg(int index) => index < words.Length ? words[index] : null;
			try
			{
				switch (command)
				{
					case "quit":
					case "exit":
						return false;
					case "help":
						Console.WriteLine(Help);
						Console.WriteLine();
						break;
					case "screen":
						PrintScreen();
						break;
					case "tap":
					case "longtap":
						if (Arg(1) == null || (Arg(2) != null && Number(Arg(2)) == null))
						{
							Answer("usage: " + command + " <id> [row]");
							break;
						}
						Answer(command == "tap" ? Phone.Tap(Arg(1), Number(Arg(2) ?? "x")) : Phone.LongTap(Arg(1), Number(Arg(2) ?? "x")));
						break;
					case "type":
						if (Arg(1) == null)
						{
							Answer("usage: type <id> <text>");
							break;
						}
						int start = line.IndexOf(words[1], line.IndexOf(words[0], StringComparison.Ordinal) + words[0].Length, StringComparison.Ordinal) + words[1].Length;
						Answer(Phone.Type(Arg(1), Unquote(line.Substring(start).Trim())));
						break;
					case "key":
						Answer(Arg(1) == null ? "usage: key <id> [go|done|next|send|search|previous]" : Phone.Key(Arg(1), Arg(2)));
						break;
					case "menu":
						Print(Phone.DescribeOptionsMenu);
						break;
					case "choose":
						Answer(Arg(1) == null ? "usage: choose <menu item id>" : Phone.ChooseMenuItem(Arg(1)));
						break;
					case "dialog":
						Answer(Arg(1) == null ? "usage: dialog <positive|negative|neutral>" : Phone.PressDialog(Arg(1)));
						break;
					case "back":
						Answer(Phone.Back());
						break;
					case "allow":
					case "deny":
						Answer(Phone.AnswerPermissionPrompt(command == "allow"));
						break;
					case "page":
						Answer(Arg(1) == null || Number(Arg(2) ?? "x") == null ? "usage: page <pager id> <number>" : Phone.SwipePager(Arg(1), Number(Arg(2)).Value));
						break;
					case "tab":
						Answer(Number(Arg(1) ?? "x") == null ? "usage: tab <number>" : Phone.SelectTab(Number(Arg(1)).Value));
						break;
					case "pull":
						Answer(Arg(1) == null ? "usage: pull <id>" : Phone.Pull(Arg(1)));
						break;
					case "network":
						if (Arg(1) != "on" && Arg(1) != "off")
						{
							Answer("usage: network on|off");
							break;
						}
						Phone.Online = Arg(1) == "on";
						PrintScreen();
						break;
					case "broadcast":
						if (Arg(1) == null)
						{
							Answer("usage: broadcast <action> [name=value ...]");
							break;
						}
						Phone.SendBroadcast(Arg(1), words.Skip(2));
						PrintScreen();
						break;
					case "alarms":
						Print(Phone.DescribeAlarms);
						break;
					case "notifications":
						Print(Phone.DescribeNotifications);
						break;
					case "launch":
						Phone.Launch(Phone.MainLauncherActivity);
						PrintScreen();
						break;
					case "open":
						Answer(Number(Arg(1) ?? "x") == null ? "usage: open <notification id>" : Phone.OpenNotification(Number(Arg(1)).Value));
						break;
					case "wait":
						double seconds;
						if (!double.TryParse(Arg(1) ?? "x", NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
						{
							Answer("usage: wait <seconds>");
							break;
						}
						Phone.PassTime((long)(seconds * 1000));
						PrintScreen();
						break;
					default:
						Answer("unknown command " + words[0] + " (help lists them)");
						break;
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				Answer("crash " + e.GetType().FullName + ": " + e.Message);
			}
			return true;
		}
	}
}
