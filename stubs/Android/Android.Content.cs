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
	}

	/// <summary>Everything an app component reaches the system through; the state lives in Phone.</summary>
	public abstract class Context : Java.Lang.Object
	{
		public const string AlarmService = "alarm";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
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
			get { return Resources.App; }
		}

		/// <summary>Starts an activity; from a context that is not an activity it opens in the app's task.</summary>
		public virtual void StartActivity(Intent intent)
		{
			Phone.StartActivity(intent, null, -1);
		}

		public Android.Content.PM.Permission CheckSelfPermission(string permission)
		{
			return Phone.CheckPermission(permission);
		}

		public virtual ContentResolver ContentResolver
		{
			get { return new ContentResolver(); }
		}

		public virtual Java.IO.File FilesDir
		{
			get { return new Java.IO.File(Phone.Folder("files")); }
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
				case InputMethodService:
					return new Android.Views.InputMethods.InputMethodManager();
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
			// The receiver permission is ignored, so every matching receiver gets the broadcast;
			// Android delivers it only to receivers holding that permission.
			Phone.Broadcast(intent, true);
		}
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper()
		{
		}

		protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public Context BaseContext { get; private set; }

		protected virtual void AttachBaseContext(Context @base)
		{
			if (BaseContext != null)
			{
				throw new InvalidOperationException("Base context already set");
			}
			BaseContext = @base;
		}

		internal void AttachBase(Context @base)
		{
			AttachBaseContext(@base);
		}
	}

	/// <summary>The context the phone gives an application, activity or service as its base.</summary>
	internal sealed class ContextImpl : Context
	{
	}

	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException(string message) : base(message)
		{
		}
	}

	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 0x1,
		ClearTask = 0x8000,
		ReorderToFront = 0x20000,
		ClearWhenTaskReset = 0x80000,
		ExcludeFromRecents = 0x800000,
		ClearTop = 0x4000000,
		NewTask = 0x10000000,
		SingleTop = 0x20000000,
		NoHistory = 0x40000000,
	}

	public sealed class ComponentName : Java.Lang.Object
	{
		public ComponentName(Context pkg, Java.Lang.Class cls)
		{
			ClassName = cls.Name;
			Type = cls.Type;
		}

		public string ClassName { get; }
		internal Type Type { get; }
	}

	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
		public const string ActionPackageReplaced = "android.intent.action.PACKAGE_REPLACED";
		public const string ActionMyPackageReplaced = "android.intent.action.MY_PACKAGE_REPLACED";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";

		Bundle extras;
		readonly List<string> categories = new List<string>();

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent(Context packageContext, System.Type type)
		{
			Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type));
		}

		public Intent(Intent o)
		{
			Action = o.Action;
			Component = o.Component;
			Data = o.Data;
			Type = o.Type;
			Flags = o.Flags;
			categories.AddRange(o.categories);
			if (o.extras != null)
			{
				extras = new Bundle(o.extras);
			}
		}

		public string Action { get; set; }
		public ComponentName Component { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ActivityFlags Flags { get; set; }

		public string DataString
		{
			get { return Data?.ToString(); }
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			return this;
		}

		public Intent AddCategory(string category)
		{
			if (!categories.Contains(category))
			{
				categories.Add(category);
			}
			return this;
		}

		internal System.Type ComponentType
		{
			get { return Component?.Type; }
		}

		/// <summary>Same action and component: the identity that PendingIntent matches on (extras don't count).</summary>
		public bool FilterEquals(Intent other)
		{
			// Data, type and categories are not compared here, unlike Android's filterEquals,
			// which also requires them to match.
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
			return "Intent {" + (Action != null ? " act=" + Action : string.Empty) + (Data != null ? " dat=" + Data : string.Empty) + (Component != null ? " cmp=" + Component.ClassName : string.Empty) + " }";
		}
	}

	public enum IntentFilterPriority
	{
		LowPriority = -1000,
	}

	public class IntentFilter : Java.Lang.Object
	{
		readonly List<string> actions = new List<string>();

		public IntentFilter(string action)
		{
			AddAction(action);
		}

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

		public abstract void OnReceive(Context context, Intent intent);

		/// <summary>Whether the receiver's OnReceive runs for an ordered broadcast.</summary>
		internal bool InOrderedBroadcast;

		/// <summary>Only an ordered broadcast takes a result (which nothing here reads); otherwise the platform logs the attempt.</summary>
		public void SetResult(Android.App.Result code, string data, Bundle extras)
		{
			if (!InOrderedBroadcast)
			{
				Android.Util.Log.Error("BroadcastReceiver", "BroadcastReceiver trying to return result during a non-ordered broadcast");
			}
		}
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
				// A null value is stored, so a later GetString gives null instead of the default;
				// on Android, putting null removes the key.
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
				// Always true in this stub because a failed write throws; Android's commit returns
				// false when the write fails.
				return true;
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
			// Always null in this stub, unlike Android, which queries the URI's content provider.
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

namespace Android.Content.PM
{
	public enum Permission
	{
		Granted = 0,
		Denied = -1,
	}

	[Flags]
	public enum ConfigChanges
	{
	}

	public enum ComponentEnabledState
	{
		Default = 0,
		Enabled = 1,
		Disabled = 2,
	}

	[Flags]
	public enum ComponentEnableOption
	{
		DontKillApp = 1,
	}

	[Flags]
	public enum PackageInfoFlags
	{
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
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
				// Android throws PackageManager.NameNotFoundException here, not
				// InvalidOperationException.
				throw new InvalidOperationException("Package not found: " + packageName);
			}
			return new PackageInfo { VersionName = Phone.VersionName };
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
