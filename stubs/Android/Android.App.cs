// Stand-in for the Android platform: Android.App (application, services, pending intents, alarms, notifications).
using System;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	public class Application : ContextWrapper
	{
		protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>The running application (Phone.Boot sets it).</summary>
		public static Context Context
		{
			get { return Phone.Application; }
		}

		public virtual void OnCreate()
		{
		}
	}

	public enum StartCommandResult
	{
		Sticky = 1,
		NotSticky = 2,
	}

	[Flags]
	public enum StartCommandFlags
	{
	}

	/// <summary>Created by Phone on the first StartService of its type, called on the main thread.</summary>
	public abstract class Service : ContextWrapper
	{
		internal int LastStartId;

		protected Service()
		{
		}

		public Application Application
		{
			get { return Phone.Application; }
		}

		public virtual void OnCreate()
		{
		}

		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			return StartCommandResult.Sticky;
		}

		public abstract IBinder OnBind(Intent intent);

		public virtual void OnDestroy()
		{
		}

		public void StopSelf(int startId)
		{
			Phone.StopService(this, startId);
		}
	}

	/// <summary>Handles its intents one after another on its own worker thread, then stops itself.</summary>
	public abstract class IntentService : Service
	{
		readonly string name;
		Looper worker;

		protected IntentService(string name)
		{
			this.name = name;
		}

		public override void OnCreate()
		{
			base.OnCreate();
			using (var ready = new ManualResetEventSlim())
			{
				var thread = new Thread(() =>
				{
					Looper.Prepare();
					worker = Looper.MyLooper();
					ready.Set();
					Looper.Loop();
				});
				thread.Name = "IntentService[" + name + "]";
				thread.IsBackground = true;
				thread.Start();
				ready.Wait();
			}
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			worker.Enqueue(() =>
			{
				try
				{
					OnHandleIntent(intent);
				}
				finally
				{
					StopSelf(startId);
				}
			}, 0, null);
			return StartCommandResult.NotSticky;
		}

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}

		public override void OnDestroy()
		{
			worker.Quit();
		}

		/// <summary>No intent is being handled or waiting.</summary>
		internal bool IsIdle
		{
			get { return worker == null || worker.IsIdle; }
		}

		protected abstract void OnHandleIntent(Intent intent);
	}


	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ServiceAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
		public int Priority { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public Type ParentActivity { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
		public LaunchMode LaunchMode { get; set; }
	}

	[Flags]
	public enum PendingIntentFlags
	{
		UpdateCurrent = 0x8000000,
		CancelCurrent = 0x10000000,
		NoCreate = 0x20000000,
		OneShot = 0x40000000,
	}

	/// <summary>
	/// A kept (kind, request code, intent) triple; asking again with an equal intent (action and
	/// component, not extras) gives the same object until it is cancelled.
	/// </summary>
	public sealed class PendingIntent : Java.Lang.Object
	{
		enum Kind
		{
			Service,
			Activity,
		}

		readonly Kind kind;
		readonly int requestCode;
		Intent intent;
		Intent[] stack;
		bool cancelled;
		PendingIntentFlags flagsUsed;

		PendingIntent(Kind kind, int requestCode, Intent intent)
		{
			this.kind = kind;
			this.requestCode = requestCode;
			this.intent = intent;
		}

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return Get(Kind.Activity, requestCode, intent, flags);
		}

		/// <summary>Starts a whole task when sent: the last intent is the activity shown, the others its back stack.</summary>
		public static PendingIntent GetActivities(Context context, int requestCode, Intent[] intents, PendingIntentFlags flags)
		{
			PendingIntent pending = Get(Kind.Activity, requestCode, intents[intents.Length - 1], flags);
			if (pending != null && (pending.stack == null || (flags & PendingIntentFlags.UpdateCurrent) != 0))
			{
				pending.stack = intents.Select(i => new Intent(i)).ToArray();
			}
			return pending;
		}

		public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return Get(Kind.Service, requestCode, intent, flags);
		}

		static PendingIntent Get(Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			lock (Phone.Sync)
			{
				PendingIntent existing = Phone.PendingIntents.FirstOrDefault(p => p.kind == kind && p.requestCode == requestCode && p.intent.FilterEquals(intent));
				if ((flags & PendingIntentFlags.NoCreate) != 0)
				{
					return existing;
				}
				if (existing != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
				{
					existing.Cancel();
					existing = null;
				}
				if (existing != null)
				{
					if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
					{
						existing.intent = new Intent(intent);
					}
					return existing;
				}
				var created = new PendingIntent(kind, requestCode, new Intent(intent)) { flagsUsed = flags };
				Phone.PendingIntents.Add(created);
				return created;
			}
		}

		/// <summary>What the pending intent starts.</summary>
		internal Intent Intent
		{
			get { return intent; }
		}

		public void Cancel()
		{
			lock (Phone.Sync)
			{
				cancelled = true;
				Phone.PendingIntents.Remove(this);
			}
		}

		public void Send()
		{
			// In this stub a cancelled pending intent just sends nothing; Android throws
			// PendingIntent.CanceledException instead.
			if (cancelled)
			{
				return;
			}
			if ((flagsUsed & PendingIntentFlags.OneShot) != 0)
			{
				Cancel();
			}
			if (kind == Kind.Activity)
			{
				if (stack != null)
				{
					Phone.StartActivities(stack);
				}
				else
				{
					Phone.StartActivityFromOutside(intent);
				}
			}
			else
			{
				Phone.StartService(new Intent(intent));
			}
		}
	}

	public enum AlarmType
	{
		RtcWakeup = 0,
		Rtc = 1,
		ElapsedRealtimeWakeup = 2,
	}

	/// <summary>The phone keeps the alarms (Phone.AlarmList); each fires its PendingIntent on the main thread when due.</summary>
	public sealed class AlarmManager : Java.Lang.Object
	{
		internal AlarmManager()
		{
		}

		public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
		{
			Phone.SetAlarm(type, triggerAtMillis, intervalMillis, operation);
		}

		public void Cancel(PendingIntent operation)
		{
			Phone.CancelAlarm(operation);
		}
	}

	[Flags]
	public enum NotificationFlags
	{
		AutoCancel = 16,
	}

	[Flags]
	public enum NotificationDefaults
	{
		Vibrate = 2,
	}

	public enum NotificationImportance
	{
		High = 4,
	}

	/// <summary>A posted notification: its texts are in Extras (android.title, android.text, android.bigText).</summary>
	public class Notification : Java.Lang.Object, IParcelable
	{
		public const string ExtraTitle = "android.title";
		public const string ExtraText = "android.text";
		public const string ExtraBigText = "android.bigText";

		public Bundle Extras { get; set; } = new Bundle();
		public PendingIntent ContentIntent { get; set; }
		public NotificationFlags Flags { get; set; }
	}

	public class NotificationChannel : Java.Lang.Object
	{
		/// <summary>
		/// This stub ignores the id, name and importance; Android keeps them as the channel's
		/// settings.
		/// </summary>
		public NotificationChannel(string id, string name, NotificationImportance importance)
		{
		}
	}

	/// <summary>Posted notifications are kept in Phone.Notifications by id.</summary>
	public sealed class NotificationManager : Java.Lang.Object
	{
		internal NotificationManager()
		{
		}

		/// <summary>The phone keeps no channels: a notification shows the same in any.</summary>
		public void CreateNotificationChannel(NotificationChannel channel)
		{
		}

		public void Notify(int id, Notification notification)
		{
			lock (Phone.Sync)
			{
				Phone.NotificationMap[id] = notification;
			}
		}

		public void Cancel(int id)
		{
			lock (Phone.Sync)
			{
				Phone.NotificationMap.Remove(id);
			}
		}

		public void CancelAll()
		{
			lock (Phone.Sync)
			{
				Phone.NotificationMap.Clear();
			}
		}
	}
}
