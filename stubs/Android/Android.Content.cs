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
		public const string AudioService = "audio";
		public const string ClipboardService = "clipboard";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string NotificationService = "notification";
		public const string PowerService = "power";
		public const string VibratorService = "vibrator";
		public const string WindowService = "window";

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

		public string GetString(int resId)
		{
			return Resources.GetString(resId);
		}

		public string GetString(int resId, params Java.Lang.Object[] formatArgs)
		{
			return Resources.GetString(resId, formatArgs);
		}

		public Java.Lang.ICharSequence GetText(int resId)
		{
			return Resources.GetText(resId);
		}

		public virtual Android.Content.Res.Resources.Theme Theme
		{
			get { return new Resources.Theme(); }
		}

		public virtual Android.Content.Res.AssetManager Assets
		{
			get { return null; }
		}

		/// <summary>Starts an activity; from a context that is not an activity it opens in the app's task.</summary>
		public virtual void StartActivity(Intent intent)
		{
			Phone.StartActivity(intent, null, -1, null);
		}

		public void StartActivity(Type type)
		{
			StartActivity(new Intent(this, type));
		}

		public Android.Content.PM.Permission CheckSelfPermission(string permission)
		{
			return Phone.CheckPermission(permission);
		}

		public virtual bool StopService(Intent service)
		{
			return Phone.StopService(service);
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
				case LayoutInflaterService:
					return Android.Views.LayoutInflater.From(this);
				case InputMethodService:
					return new Android.Views.InputMethods.InputMethodManager();
				case ClipboardService:
					return ClipboardManager.Instance;
				case VibratorService:
					return new Vibrator();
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
			Phone.Broadcast(intent, true);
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
		ClearTask = 0x8000,
		NoAnimation = 0x10000,
		ReorderToFront = 0x20000,
		ClearWhenTaskReset = 0x80000,
		NewDocument = 0x80000,
		ResetTaskIfNeeded = 0x200000,
		BroughtToFront = 0x400000,
		ExcludeFromRecents = 0x800000,
		ForwardResult = 0x2000000,
		ClearTop = 0x4000000,
		MultipleTask = 0x8000000,
		NewTask = 0x10000000,
		SingleTop = 0x20000000,
		NoHistory = 0x40000000,
		GrantReadUriPermission = 1,
		GrantWriteUriPermission = 2,
	}

	/// <summary>The phone's clipboard: one clip, kept while the device runs.</summary>
	public sealed class ClipboardManager : Java.Lang.Object
	{
		internal static readonly ClipboardManager Instance = new ClipboardManager();

		ClipboardManager()
		{
		}

		public ClipData PrimaryClip { get; set; }

		public bool HasPrimaryClip
		{
			get { return PrimaryClip != null; }
		}

		public string Text
		{
			get { return PrimaryClip?.Text; }
			set { PrimaryClip = ClipData.NewPlainText("text", value); }
		}
	}

	public sealed class ClipData : Java.Lang.Object
	{
		ClipData(string label, string text)
		{
			Label = label;
			Text = text;
		}

		public string Label { get; }
		internal string Text { get; }

		public static ClipData NewPlainText(string label, string text)
		{
			return new ClipData(label, text);
		}

		public int ItemCount
		{
			get { return 1; }
		}

		public Item GetItemAt(int index)
		{
			return new Item(Text);
		}

		public sealed class Item : Java.Lang.Object
		{
			internal Item(string text)
			{
				Text = text;
			}

			public string Text { get; }
		}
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
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionEdit = "android.intent.action.EDIT";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionCall = "android.intent.action.CALL";
		public const string ActionPick = "android.intent.action.PICK";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
		public const string ActionPackageReplaced = "android.intent.action.PACKAGE_REPLACED";
		public const string ActionMyPackageReplaced = "android.intent.action.MY_PACKAGE_REPLACED";
		public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";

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

		public Intent(Context packageContext, Java.Lang.Class cls)
		{
			Component = new ComponentName(packageContext, cls);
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

		public ICollection<string> Categories
		{
			get { return categories.Count == 0 ? null : categories.ToList(); }
		}

		public Bundle Extras
		{
			get { return extras == null ? null : new Bundle(extras); }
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

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			return this;
		}

		public Intent SetType(string type)
		{
			Type = type;
			return this;
		}

		public Intent SetDataAndType(Android.Net.Uri data, string type)
		{
			Data = data;
			Type = type;
			return this;
		}

		public Intent SetClass(Context packageContext, System.Type type)
		{
			Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type));
			return this;
		}

		public Intent SetComponent(ComponentName component)
		{
			Component = component;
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

		public bool HasExtra(string name)
		{
			return extras != null && extras.Map.ContainsKey(name);
		}

		public Intent PutExtras(Bundle bundle)
		{
			foreach (var entry in bundle.Map)
			{
				Put(entry.Key, entry.Value);
			}
			return this;
		}

		public void RemoveExtra(string name)
		{
			extras?.Map.Remove(name);
		}

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.PutExtra(ExtraIntent, target);
			chooser.PutExtra(ExtraTitle, title);
			return chooser;
		}

		internal System.Type ComponentType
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

		public Intent PutExtra(string name, long value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, double value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, string[] value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, Bundle value)
		{
			return Put(name, value);
		}

		public long GetLongExtra(string name, long defaultValue)
		{
			return Get(name, defaultValue);
		}

		public double GetDoubleExtra(string name, double defaultValue)
		{
			return Get(name, defaultValue);
		}

		public string[] GetStringArrayExtra(string name)
		{
			return Get<string[]>(name, null);
		}

		public Bundle GetBundleExtra(string name)
		{
			return Get<Bundle>(name, null);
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

		/// <summary>The broadcast being delivered; an ordered one carries a result from receiver to receiver.</summary>
		internal sealed class Delivery
		{
			public bool Ordered;
			public Android.App.Result Code = Android.App.Result.Canceled;
			public string Data;
			public Bundle Extras;
			public bool Aborted;
		}

		internal Delivery Current;

		public bool IsOrderedBroadcast
		{
			get { return Current != null && Current.Ordered; }
		}

		public Android.App.Result ResultCode
		{
			get { return Current?.Code ?? Android.App.Result.Canceled; }
			set
			{
				if (Current != null && Current.Ordered)
				{
					Current.Code = value;
				}
			}
		}

		public string ResultData
		{
			get { return Current?.Data; }
			set
			{
				if (Current != null && Current.Ordered)
				{
					Current.Data = value;
				}
			}
		}

		public Bundle GetResultExtras(bool makeMap)
		{
			if (Current == null)
			{
				return null;
			}
			if (Current.Extras == null && makeMap)
			{
				Current.Extras = new Bundle();
			}
			return Current.Extras;
		}

		/// <summary>Only an ordered broadcast keeps a result; otherwise the platform just logs the attempt.</summary>
		public void SetResult(Android.App.Result code, string data, Bundle extras)
		{
			if (Current == null || !Current.Ordered)
			{
				Android.Util.Log.Error("BroadcastReceiver", "BroadcastReceiver trying to return result during a non-ordered broadcast");
				return;
			}
			Current.Code = code;
			Current.Data = data;
			Current.Extras = extras;
		}

		public void AbortBroadcast()
		{
			if (Current != null && Current.Ordered)
			{
				Current.Aborted = true;
			}
		}

		public void ClearAbortBroadcast()
		{
			if (Current != null)
			{
				Current.Aborted = false;
			}
		}

		public bool AbortBroadcastFlag
		{
			get { return Current != null && Current.Aborted; }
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
		Mcc = 1,
		Mnc = 2,
		Locale = 4,
		Touchscreen = 8,
		Keyboard = 16,
		KeyboardHidden = 32,
		Navigation = 64,
		Orientation = 128,
		ScreenLayout = 256,
		UiMode = 512,
		ScreenSize = 1024,
		SmallestScreenSize = 2048,
		Density = 4096,
		LayoutDirection = 8192,
		FontScale = 0x40000000,
	}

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
		User = 2,
		Behind = 3,
		Sensor = 4,
		Nosensor = 5,
		SensorLandscape = 6,
		SensorPortrait = 7,
		ReverseLandscape = 8,
		ReversePortrait = 9,
		FullSensor = 10,
		Locked = 14,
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
