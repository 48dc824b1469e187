// Stand-in for the Android platform: Android.Runtime, and Phone, the one holder of the stand-in phone's state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers { get; set; }
	}

	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
		}
	}

	/// <summary>
	/// The stand-in phone's runtime: data folder, package, the running application, the app
	/// assemblies whose attributes form the manifest, and everything the system keeps for the app
	/// (receivers, services, alarms, notifications, component states, connectivity)
	/// plus the one main thread. A host sets DataDir/PackageName/AppAssemblies, then calls Boot.
	/// </summary>
	public static partial class Phone
	{
		internal static readonly object Sync = new object();
		static string dataDir;
		static Looper mainLooper;
		static bool online = true;
		static List<ManifestReceiver> manifestReceivers;
		static int manifestAssemblyCount;
		internal static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
		internal static readonly List<PendingIntent> PendingIntents = new List<PendingIntent>();
		internal static readonly List<Alarm> AlarmList = new List<Alarm>();
		internal static readonly Dictionary<int, Notification> NotificationMap = new Dictionary<int, Notification>();
		internal static readonly Dictionary<string, ComponentEnabledState> ComponentStates = new Dictionary<string, ComponentEnabledState>();
		internal static readonly Dictionary<string, SharedPreferences> Preferences = new Dictionary<string, SharedPreferences>();

		public static string DataDir
		{
			get
			{
				lock (Sync)
				{
					if (dataDir == null)
					{
						dataDir = System.Environment.GetEnvironmentVariable("GB_DEVICE_DIR");
						if (string.IsNullOrEmpty(dataDir))
						{
							dataDir = Path.Combine(Path.GetTempPath(), "stand-in-phone");
						}
					}
					Directory.CreateDirectory(dataDir);
					return dataDir;
				}
			}
			set
			{
				lock (Sync)
				{
					dataDir = value;
					Preferences.Clear();
				}
			}
		}

		public static string PackageName { get; set; } = "app.package";
		public static string VersionName { get; set; } = "1.0";
		public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.OMr1;
		public static int ScreenWidth { get; set; } = 1080;
		public static int ScreenHeight { get; set; } = 1920;

		public static List<Assembly> AppAssemblies { get; } = new List<Assembly>();

		public static Application Application { get; private set; }

		/// <summary>Permissions the installed package's manifest asks for; null when no manifest was read.</summary>
		internal static HashSet<string> DeclaredPermissions { get; private set; }

		/// <summary>The label of the installed package's application element (may be a @string reference).</summary>
		internal static string ManifestLabel { get; private set; }

		/// <summary>
		/// Installs an app package: its assembly and the assemblies it references that build on
		/// Mono.Android form the manifest; the AndroidManifest.xml beside the assembly (or in its
		/// Properties folder) gives the package name, version, label and requested permissions.
		/// </summary>
		public static void Install(Assembly appAssembly)
		{
			lock (Sync)
			{
				AppAssemblies.Clear();
				AddAppAssemblies(appAssembly);
			}
			string dir = Path.GetDirectoryName(appAssembly.Location);
			string manifest = new[] { Path.Combine(dir, "AndroidManifest.xml"), Path.Combine(dir, "Properties", "AndroidManifest.xml") }.FirstOrDefault(File.Exists);
			if (manifest == null)
			{
				return;
			}
			System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";
			System.Xml.Linq.XElement root = System.Xml.Linq.XDocument.Load(manifest).Root;
			PackageName = (string)root.Attribute("package") ?? PackageName;
			VersionName = (string)root.Attribute(android + "versionName") ?? VersionName;
			DeclaredPermissions = new HashSet<string>(root.Elements("uses-permission").Select(e => (string)e.Attribute(android + "name")).Where(n => n != null));
			ManifestLabel = (string)root.Element("application")?.Attribute(android + "label");
		}

		/// <summary>The app assembly and the assemblies it references that build on Mono.Android.</summary>
		static void AddAppAssemblies(Assembly appAssembly)
		{
			AppAssemblies.Add(appAssembly);
			foreach (AssemblyName name in appAssembly.GetReferencedAssemblies())
			{
				Assembly referenced = Assembly.Load(name);
				if (referenced.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android"))
				{
					AppAssemblies.Add(referenced);
				}
			}
		}

		/// <summary>Folder under the data dir, created on first use.</summary>
		public static string Folder(string name)
		{
			string path = Path.Combine(DataDir, name);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Starts the main thread, creates the application of the given type on it and runs its
		/// OnCreate. If no app assembly was added, the application's assembly and the assemblies
		/// it references that build on Mono.Android are scanned for the manifest.
		/// </summary>
		public static Application Boot(Type applicationType)
		{
			lock (Sync)
			{
				if (AppAssemblies.Count == 0)
				{
					AddAppAssemblies(applicationType.Assembly);
				}
			}
			PrepareProcess();
			Run(() =>
			{
				ConstructorInfo handleCtor = applicationType.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
				Application app = handleCtor != null
					? (Application)handleCtor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
					: (Application)Activator.CreateInstance(applicationType);
				app.AttachBase(new ContextImpl());
				Application = app;
				app.OnCreate();
			});
			return Application;
		}

		/// <summary>
		/// The app process's environment, as Xamarin.Android sets it up: home is the app's files
		/// folder (so SpecialFolder.Personal and MyDocuments are that folder) and temp its cache.
		/// </summary>
		static void PrepareProcess()
		{
			string files = Folder("files");
			string xdg = Folder(Path.Combine("system", "xdg"));
			File.WriteAllText(Path.Combine(xdg, "user-dirs.dirs"), "XDG_DOCUMENTS_DIR=\"" + files + "\"\n");
			System.Environment.SetEnvironmentVariable("HOME", files);
			System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", xdg);
			System.Environment.SetEnvironmentVariable("TMPDIR", Folder("cache") + Path.DirectorySeparatorChar);
		}

		#region Main thread

		public static Looper MainLooper
		{
			get
			{
				lock (Sync)
				{
					if (mainLooper == null)
					{
						using (var ready = new ManualResetEventSlim())
						{
							var thread = new Thread(() =>
							{
								Looper.Prepare();
								mainLooper = Looper.MyLooper();
								InstallMainContext();
								ready.Set();
								Looper.Loop();
							});
							thread.Name = "main";
							thread.IsBackground = true;
							thread.Start();
							ready.Wait();
						}
					}
					return mainLooper;
				}
			}
		}

		public static bool IsMainThread
		{
			get { return Looper.MyLooper() == MainLooper; }
		}

		static long clockOffset;

		/// <summary>Milliseconds since the phone started (SystemClock's clock); PassTime moves it on.</summary>
		public static long Uptime
		{
			get { return System.Environment.TickCount64 + Interlocked.Read(ref clockOffset); }
		}

		/// <summary>Lets phone time pass at once: the timers and alarms due in it run.</summary>
		public static void PassTime(long millis)
		{
			Interlocked.Add(ref clockOffset, millis);
			MainLooper.Wake();
		}

		public static void Post(Action action)
		{
			MainLooper.Enqueue(action, 0, null);
		}

		/// <summary>Runs the action on the main thread and waits for it; its exception is rethrown here.</summary>
		public static void Run(Action action)
		{
			if (IsMainThread)
			{
				action();
				return;
			}
			ExceptionDispatchInfo error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() =>
				{
					try
					{
						action();
					}
					catch (Exception e)
					{
						error = ExceptionDispatchInfo.Capture(e);
					}
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}
			error?.Throw();
		}

		public static T Run<T>(Func<T> func)
		{
			T result = default(T);
			Run(() => { result = func(); });
			return result;
		}

		internal static void Crash(Exception e)
		{
			Console.Error.WriteLine("FATAL EXCEPTION: " + Thread.CurrentThread.Name + System.Environment.NewLine + e);
			RecordCrash(e);
		}

		#endregion

		#region Connectivity

		/// <summary>Whether the phone has a (Wi-Fi) network; a change sends the connectivity broadcast.</summary>
		public static bool Online
		{
			get { return online; }
			set
			{
				if (online == value)
				{
					return;
				}
				online = value;
				if (Application != null)
				{
					Broadcast(new Intent(ConnectivityManager.ConnectivityAction));
				}
			}
		}

		#endregion

		#region State the system keeps

		public static IList<Service> RunningServices
		{
			get
			{
				lock (Sync)
				{
					return Services.Values.ToList();
				}
			}
		}

		public static IDictionary<int, Notification> Notifications
		{
			get
			{
				lock (Sync)
				{
					return new Dictionary<int, Notification>(NotificationMap);
				}
			}
		}

		public static ComponentEnabledState ComponentState(string className)
		{
			lock (Sync)
			{
				ComponentEnabledState state;
				return ComponentStates.TryGetValue(className, out state) ? state : ComponentEnabledState.Default;
			}
		}

		#endregion

		#region Broadcasts

		sealed class ManifestReceiver
		{
			public Type Type;
			public bool Enabled;
			public IntentFilterAttribute[] Filters;
		}

		static List<ManifestReceiver> ManifestReceivers()
		{
			lock (Sync)
			{
				if (manifestReceivers == null || manifestAssemblyCount != AppAssemblies.Count)
				{
					manifestReceivers = new List<ManifestReceiver>();
					foreach (Assembly assembly in AppAssemblies)
					{
						foreach (Type type in assembly.GetTypes())
						{
							var attribute = type.GetCustomAttribute<BroadcastReceiverAttribute>();
							if (attribute != null && typeof(BroadcastReceiver).IsAssignableFrom(type))
							{
								manifestReceivers.Add(new ManifestReceiver
								{
									Type = type,
									Enabled = attribute.Enabled,
									Filters = type.GetCustomAttributes<IntentFilterAttribute>().ToArray(),
								});
							}
						}
					}
					manifestAssemblyCount = AppAssemblies.Count;
				}
				return manifestReceivers;
			}
		}

		static bool IsEnabled(ManifestReceiver receiver)
		{
			switch (ComponentState(receiver.Type.FullName))
			{
				case ComponentEnabledState.Enabled:
					return true;
				case ComponentEnabledState.Default:
					return receiver.Enabled;
				default:
					return false;
			}
		}

		/// <summary>
		/// Delivers the intent on the main thread to the enabled manifest receivers whose filters
		/// name its action (a new receiver object each time; an explicit intent reaches only its
		/// component), highest priority first.
		/// </summary>
		/// <summary>
		/// An ordered broadcast from outside the app, as a debugging shell sends one: each extra is
		/// "name=value", put as a number when the value is one.
		/// </summary>
		public static void SendBroadcast(string action, IEnumerable<string> extras)
		{
			var intent = new Intent(action);
			foreach (string extra in extras)
			{
				int split = extra.IndexOf('=');
				string name = split < 0 ? extra : extra.Substring(0, split);
				string value = split < 0 ? string.Empty : extra.Substring(split + 1);
				int number;
				if (int.TryParse(value, out number))
				{
					intent.PutExtra(name, number);
				}
				else
				{
					intent.PutExtra(name, value);
				}
			}
			Broadcast(intent, true);
		}

		/// <summary>The system's broadcast once the phone has started.</summary>
		public static void BootCompleted()
		{
			Broadcast(new Intent(Intent.ActionBootCompleted), true);
		}

		internal static void Broadcast(Intent intent, bool ordered = false)
		{
			var deliveries = new List<Tuple<int, Type>>();
			Type component = intent.ComponentType;
			foreach (ManifestReceiver receiver in ManifestReceivers())
			{
				IntentFilterAttribute filter = receiver.Filters.FirstOrDefault(f => f.Actions != null && f.Actions.Contains(intent.Action));
				bool matches = component != null ? component == receiver.Type : filter != null;
				if (matches && IsEnabled(receiver))
				{
					deliveries.Add(Tuple.Create(filter?.Priority ?? 0, receiver.Type));
				}
			}
			if (deliveries.Count == 0)
			{
				return;
			}
			List<Type> inOrder = deliveries.OrderByDescending(d => d.Item1).Select(d => d.Item2).ToList();
			Context context = Application;
			Post(() =>
			{
				foreach (Type type in inOrder)
				{
					var receiver = (BroadcastReceiver)Activator.CreateInstance(type);
					receiver.InOrderedBroadcast = ordered;
					try
					{
						receiver.OnReceive(context, intent);
					}
					finally
					{
						receiver.InOrderedBroadcast = false;
					}
				}
			});
		}

		#endregion

		#region Services

		internal static ComponentName StartService(Intent intent)
		{
			Type type = intent.ComponentType;
			if (type == null)
			{
				throw new ArgumentException("Service Intent must be explicit: " + intent);
			}
			var copy = new Intent(intent);
			Post(() =>
			{
				Service service;
				bool created = false;
				lock (Sync)
				{
					if (!Services.TryGetValue(type, out service))
					{
						service = (Service)Activator.CreateInstance(type);
						service.AttachBase(new ContextImpl());
						Services[type] = service;
						created = true;
					}
					service.LastStartId++;
				}
				if (created)
				{
					service.OnCreate();
				}
				service.OnStartCommand(copy, 0, service.LastStartId);
			});
			return intent.Component;
		}

		/// <summary>Stops the service unless a later start arrived (startId -1 stops it always).</summary>
		internal static void StopService(Service service, int startId)
		{
			Post(() =>
			{
				lock (Sync)
				{
					Service running;
					if (!Services.TryGetValue(service.GetType(), out running) || running != service)
					{
						return;
					}
					if (startId >= 0 && startId != service.LastStartId)
					{
						return;
					}
					Services.Remove(service.GetType());
				}
				service.OnDestroy();
			});
		}

		#endregion

		#region Alarms

		public sealed class Alarm
		{
			public AlarmType Type { get; internal set; }
			public long TriggerAtMillis { get; internal set; }
			public long IntervalMillis { get; internal set; }
			public PendingIntent Operation { get; internal set; }
		}

		static long Now(AlarmType type)
		{
			return type == AlarmType.Rtc || type == AlarmType.RtcWakeup
				? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
				: SystemClock.ElapsedRealtime();
		}

		internal static void SetAlarm(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
		{
			CancelAlarm(operation);
			var alarm = new Alarm { Type = type, TriggerAtMillis = triggerAtMillis, IntervalMillis = intervalMillis, Operation = operation };
			lock (Sync)
			{
				AlarmList.Add(alarm);
			}
			Schedule(alarm);
		}

		static void Schedule(Alarm alarm)
		{
			long delay = Math.Max(0, alarm.TriggerAtMillis - Now(alarm.Type));
			MainLooper.Enqueue(() =>
			{
				lock (Sync)
				{
					if (alarm.IntervalMillis > 0)
					{
						while (alarm.TriggerAtMillis <= Now(alarm.Type))
						{
							alarm.TriggerAtMillis += alarm.IntervalMillis;
						}
					}
					else
					{
						AlarmList.Remove(alarm);
					}
				}
				if (alarm.IntervalMillis > 0)
				{
					Schedule(alarm);
				}
				alarm.Operation.Send();
			}, delay, alarm);
		}

		/// <summary>The alarms set, one line each: when each fires next, how often, and what it starts.</summary>
		public static string DescribeAlarms()
		{
			lock (Sync)
			{
				return AlarmList.Count == 0 ? "no alarms" : string.Join("\n", AlarmList.Select(a => "alarm in " + Math.Max(0, (a.TriggerAtMillis - Now(a.Type)) / 1000) + " s"
					+ (a.IntervalMillis > 0 ? " every " + a.IntervalMillis / 1000 + " s" : string.Empty) + " starts " + a.Operation.Intent.ComponentType?.Name));
			}
		}

		internal static void CancelAlarm(PendingIntent operation)
		{
			lock (Sync)
			{
				foreach (Alarm alarm in AlarmList.Where(a => a.Operation == operation).ToList())
				{
					AlarmList.Remove(alarm);
					MainLooper.RemoveCallbacks(alarm);
				}
			}
		}

		#endregion
	}
}
