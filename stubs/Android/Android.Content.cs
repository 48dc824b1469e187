// Stand-in for the Android platform: Android.Content (contexts, intents, receivers, preferences, packages).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0,
		WorldReadable = 1,
		WorldWriteable = 2,
		MultiProcess = 4,
		Append = 32768,
	}

	/// <summary>Everything an app component reaches the system through; the state lives in Phone.</summary>
	public abstract class Context : Java.Lang.Object
	{
		public const string AlarmService = "alarm";
		public const string ConnectivityService = "connectivity";
		public const string NotificationService = "notification";
		public const string PowerService = "power";

		protected Context()
		{
		}

		protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public virtual Context ApplicationContext
		{
			get { return Phone.Application; }
		}

		public virtual string PackageName
		{
			get { return Phone.PackageName; }
		}

		public virtual PackageManager PackageManager
		{
			get { return new PackageManager(); }
		}

		public virtual Resources Resources
		{
			get { return new Resources(); }
		}

		public virtual ContentResolver ContentResolver
		{
			get { return new ContentResolver(); }
		}

		public virtual Java.IO.File FilesDir
		{
			get { return new Java.IO.File(Phone.Folder("files")); }
		}

		public virtual Java.IO.File CacheDir
		{
			get { return new Java.IO.File(Phone.Folder("cache")); }
		}

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case AlarmService:
					return new AlarmManager();
				case ConnectivityService:
					return new Android.Net.ConnectivityManager();
				case NotificationService:
					return new NotificationManager();
				case PowerService:
					return new PowerManager();
				default:
					return null;
			}
		}

		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			lock (Phone.Sync)
			{
				SharedPreferences preferences;
				if (!Phone.Preferences.TryGetValue(name, out preferences))
				{
					preferences = new SharedPreferences(Path.Combine(Phone.Folder("shared_prefs"), name.Replace('/', '_') + ".json"));
					Phone.Preferences[name] = preferences;
				}
				return preferences;
			}
		}

		public virtual ComponentName StartService(Intent service)
		{
			return Phone.StartService(service);
		}

		public virtual void SendBroadcast(Intent intent)
		{
			Phone.Broadcast(intent);
		}

		public virtual void SendOrderedBroadcast(Intent intent, string receiverPermission)
		{
			Phone.Broadcast(intent);
		}

		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (Phone.Sync)
			{
				Phone.Receivers.Add(new Phone.RegisteredReceiver { Receiver = receiver, Filter = filter, Context = this });
			}
			return null;
		}

		public virtual void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (Phone.Sync)
			{
				if (Phone.Receivers.RemoveAll(r => r.Receiver == receiver) == 0)
				{
					throw new ArgumentException("Receiver not registered: " + receiver);
				}
			}
		}
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper()
		{
		}

		public ContextWrapper(Context baseContext)
		{
			BaseContext = baseContext;
		}

		protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public Context BaseContext { get; private set; }
	}

	public sealed class ComponentName : Java.Lang.Object
	{
		public ComponentName(string pkg, string cls)
		{
			PackageName = pkg;
			ClassName = cls;
		}

		public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg.PackageName, cls.Name)
		{
			Type = cls.Type;
		}

		public string PackageName { get; }
		public string ClassName { get; }
		internal Type Type { get; }
	}

	public class Intent : Java.Lang.Object, IParcelable
	{
		Bundle extras;

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(Context packageContext, Type type)
		{
			Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type));
		}

		public Intent(Intent o)
		{
			Action = o.Action;
			Component = o.Component;
			if (o.extras != null)
			{
				extras = new Bundle(o.extras);
			}
		}

		public string Action { get; set; }
		public ComponentName Component { get; set; }

		internal Type ComponentType
		{
			get { return Component?.Type; }
		}

		/// <summary>Same action and component: the identity that PendingIntent matches on (extras don't count).</summary>
		public bool FilterEquals(Intent other)
		{
			return other != null && Action == other.Action && ComponentType == other.ComponentType && Component?.ClassName == other.Component?.ClassName;
		}

		Intent Put(string name, object value)
		{
			if (extras == null)
			{
				extras = new Bundle();
			}
			extras.Map[name] = value;
			return this;
		}

		T Get<T>(string name, T defaultValue)
		{
			return extras == null ? defaultValue : extras.Get(name, defaultValue);
		}

		public Intent PutExtra(string name, string value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, int value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, bool value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, IParcelable value)
		{
			return Put(name, value);
		}

		public string GetStringExtra(string name)
		{
			return Get<string>(name, null);
		}

		public int GetIntExtra(string name, int defaultValue)
		{
			return Get(name, defaultValue);
		}

		public bool GetBooleanExtra(string name, bool defaultValue)
		{
			return Get(name, defaultValue);
		}

		public IParcelable GetParcelableExtra(string name)
		{
			return Get<IParcelable>(name, null);
		}

		public override string ToString()
		{
			return "Intent { act=" + Action + " cmp=" + Component?.ClassName + " }";
		}
	}

	public enum IntentFilterPriority
	{
		HighPriority = 1000,
		LowPriority = -1000,
	}

	public class IntentFilter : Java.Lang.Object
	{
		readonly List<string> actions = new List<string>();

		public IntentFilter()
		{
		}

		public IntentFilter(string action)
		{
			AddAction(action);
		}

		public int Priority { get; set; }

		public void AddAction(string action)
		{
			if (!actions.Contains(action))
			{
				actions.Add(action);
			}
		}

		public bool HasAction(string action)
		{
			return action != null && actions.Contains(action);
		}
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver()
		{
		}

		protected BroadcastReceiver(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; } = true;
		public bool Exported { get; set; }
	}

	public interface ISharedPreferences : IJavaObject
	{
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor : IJavaObject
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		bool Commit();
		void Apply();
	}

	/// <summary>One preferences file: a JSON object of key → {type: value}, rewritten on each commit.</summary>
	internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		readonly string file;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public SharedPreferences(string file)
		{
			this.file = file;
			if (!System.IO.File.Exists(file))
			{
				return;
			}
			using (JsonDocument document = JsonDocument.Parse(System.IO.File.ReadAllText(file)))
			{
				foreach (JsonProperty entry in document.RootElement.EnumerateObject())
				{
					JsonProperty typed = entry.Value.EnumerateObject().First();
					switch (typed.Name)
					{
						case "string":
							values[entry.Name] = typed.Value.GetString();
							break;
						case "int":
							values[entry.Name] = typed.Value.GetInt32();
							break;
						case "boolean":
							values[entry.Name] = typed.Value.GetBoolean();
							break;
					}
				}
			}
		}

		T Get<T>(string key, T defValue)
		{
			lock (values)
			{
				object value;
				if (!values.TryGetValue(key, out value))
				{
					return defValue;
				}
				if (value != null && !(value is T))
				{
					throw new InvalidCastException(value.GetType().Name + " cannot be cast to " + typeof(T).Name);
				}
				return (T)value;
			}
		}

		public string GetString(string key, string defValue)
		{
			return Get(key, defValue);
		}

		public int GetInt(string key, int defValue)
		{
			return Get(key, defValue);
		}

		public bool GetBoolean(string key, bool defValue)
		{
			return Get(key, defValue);
		}

		public ISharedPreferencesEditor Edit()
		{
			return new Editor(this);
		}

		void Write(Dictionary<string, object> changes)
		{
			lock (values)
			{
				foreach (var change in changes)
				{
					values[change.Key] = change.Value;
				}
				using (var stream = new MemoryStream())
				{
					using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
					{
						writer.WriteStartObject();
						foreach (var entry in values)
						{
							writer.WriteStartObject(entry.Key);
							if (entry.Value is int)
							{
								writer.WriteNumber("int", (int)entry.Value);
							}
							else if (entry.Value is bool)
							{
								writer.WriteBoolean("boolean", (bool)entry.Value);
							}
							else
							{
								writer.WriteString("string", (string)entry.Value);
							}
							writer.WriteEndObject();
						}
						writer.WriteEndObject();
					}
					string temp = file + ".tmp";
					System.IO.File.WriteAllBytes(temp, stream.ToArray());
					System.IO.File.Move(temp, file, true);
				}
			}
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences owner;
			readonly Dictionary<string, object> changes = new Dictionary<string, object>();

			public Editor(SharedPreferences owner)
			{
				this.owner = owner;
			}

			public ISharedPreferencesEditor PutString(string key, string value)
			{
				changes[key] = value;
				return this;
			}

			public ISharedPreferencesEditor PutInt(string key, int value)
			{
				changes[key] = value;
				return this;
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value)
			{
				changes[key] = value;
				return this;
			}

			public bool Commit()
			{
				owner.Write(changes);
				changes.Clear();
				return true;
			}

			public void Apply()
			{
				Commit();
			}
		}
	}

	public sealed class ContentResolver : Java.Lang.Object
	{
		internal ContentResolver()
		{
		}

		/// <summary>Only file: URIs resolve; the phone has no content providers.</summary>
		public Stream OpenInputStream(Android.Net.Uri uri)
		{
			if (uri.Scheme == "file")
			{
				return System.IO.File.OpenRead(uri.Path);
			}
			throw new FileNotFoundException("No content provider: " + uri);
		}

		public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			return null;
		}
	}

	public static class ContentUris
	{
		public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id)
		{
			return Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
		}
	}
}

namespace Android.Content.Res
{
	public sealed class Resources : Java.Lang.Object
	{
		internal Resources()
		{
		}

		public Android.Util.DisplayMetrics DisplayMetrics
		{
			get { return new Android.Util.DisplayMetrics(); }
		}
	}
}

namespace Android.Content.PM
{
	public enum ComponentEnabledState
	{
		Default = 0,
		Enabled = 1,
		Disabled = 2,
		DisabledUser = 3,
		DisabledUntilUsed = 4,
	}

	[Flags]
	public enum ComponentEnableOption
	{
		DontKillApp = 1,
	}

	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 1,
		Receivers = 2,
		Services = 4,
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3,
	}

	public sealed class PackageInfo : Java.Lang.Object
	{
		internal PackageInfo()
		{
		}

		public string VersionName { get; internal set; }
		public int VersionCode { get; internal set; }
	}

	public sealed class PackageManager : Java.Lang.Object
	{
		internal PackageManager()
		{
		}

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			if (packageName != Phone.PackageName)
			{
				throw new InvalidOperationException("Package not found: " + packageName);
			}
			return new PackageInfo { VersionName = Phone.VersionName, VersionCode = Phone.VersionCode };
		}

		public void SetComponentEnabledSetting(ComponentName componentName, ComponentEnabledState newState, ComponentEnableOption flags)
		{
			lock (Phone.Sync)
			{
				Phone.ComponentStates[componentName.ClassName] = newState;
			}
		}
	}
}
