// Stand-in for the Android platform: Android.OS (message loops, bundles, build info, storage, power).
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Runtime;

namespace Android.OS
{
	public interface IParcelable : IJavaObject
	{
	}

	public interface IBinder : IJavaObject
	{
	}

	/// <summary>A thread's message queue: actions run in time order, each after its delay.</summary>
	public sealed class Looper : Java.Lang.Object
	{
		[ThreadStatic]
		static Looper current;

		sealed class Message
		{
			public long When;
			public Action Action;
			public object Token;
		}

		readonly List<Message> queue = new List<Message>();
		bool quitting;
		bool running;

		/// <summary>When the next message is due (Phone.Uptime), or long.MaxValue.</summary>
		internal long NextDue
		{
			get
			{
				lock (queue)
				{
					return queue.Count == 0 ? long.MaxValue : queue[0].When;
				}
			}
		}

		/// <summary>Nothing running and nothing due now.</summary>
		internal bool IsIdle
		{
			get
			{
				lock (queue)
				{
					return !running && (queue.Count == 0 || queue[0].When > Phone.Uptime);
				}
			}
		}

		Looper()
		{
		}

		public static void Prepare()
		{
			if (current != null)
			{
				throw new InvalidOperationException("Only one Looper may be created per thread");
			}
			current = new Looper();
		}

		public static Looper MyLooper()
		{
			return current;
		}

		public static void Loop()
		{
			// Without Prepare on this thread this fails with a NullReferenceException, where
			// Android throws a RuntimeException. An action's exception goes to Phone.Crash instead
			// of leaving Loop as it does in Android.
			Looper looper = current;
			while (true)
			{
				Message next;
				lock (looper.queue)
				{
					while (true)
					{
						if (looper.quitting)
						{
							return;
						}
						long now = Phone.Uptime;
						if (looper.queue.Count > 0 && looper.queue[0].When <= now)
						{
							next = looper.queue[0];
							looper.queue.RemoveAt(0);
							looper.running = true;
							break;
						}
						if (looper.queue.Count == 0)
						{
							Monitor.Wait(looper.queue);
						}
						else
						{
							Monitor.Wait(looper.queue, (int)Math.Min(int.MaxValue, looper.queue[0].When - now));
						}
					}
				}
				try
				{
					next.Action();
				}
				catch (Exception e)
				{
					Phone.Crash(e);
				}
				finally
				{
					lock (looper.queue)
					{
						looper.running = false;
					}
				}
			}
		}

		/// <summary>The phone's clock moved: due messages run now.</summary>
		internal void Wake()
		{
			lock (queue)
			{
				Monitor.PulseAll(queue);
			}
		}

		public void Quit()
		{
			lock (queue)
			{
				quitting = true;
				queue.Clear();
				Monitor.PulseAll(queue);
			}
		}

		internal bool Enqueue(Action action, long delayMillis, object token)
		{
			lock (queue)
			{
				if (quitting)
				{
					return false;
				}
				var message = new Message { When = Phone.Uptime + Math.Max(0, delayMillis), Action = action, Token = token };
				int index = queue.FindIndex(m => m.When > message.When);
				queue.Insert(index < 0 ? queue.Count : index, message);
				Monitor.PulseAll(queue);
				return true;
			}
		}

		internal void RemoveCallbacks(object token)
		{
			lock (queue)
			{
				queue.RemoveAll(m => m.Token == token);
			}
		}
	}

	public static class SystemClock
	{
		public static long ElapsedRealtime()
		{
			return Phone.Uptime;
		}
	}

	/// <summary>Typed key/value map; the values are kept as the objects put.</summary>
	public sealed class Bundle : Java.Lang.Object, IParcelable
	{
		internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();

		public Bundle()
		{
		}

		public Bundle(Bundle other)
		{
			foreach (var entry in other.Map)
			{
				Map[entry.Key] = entry.Value;
			}
		}

		internal T Get<T>(string key, T defaultValue)
		{
			object value;
			return Map.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public void PutString(string key, string value)
		{
			Map[key] = value;
		}

		public void PutInt(string key, int value)
		{
			Map[key] = value;
		}

		public string GetString(string key)
		{
			return Get<string>(key, null);
		}

		public int GetInt(string key)
		{
			return Get(key, 0);
		}
	}

	public enum BuildVersionCodes
	{
		Honeycomb = 11,
		HoneycombMr1 = 12,
		Kitkat = 19,
		M = 23,
		O = 26,
		OMr1 = 27,
	}

	public static class Build
	{
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt
			{
				get { return Phone.SdkInt; }
			}
		}
	}

	public static class Environment
	{
		/// <summary>The shared ("sd card") storage: a folder of the phone's data dir.</summary>
		public static Java.IO.File ExternalStorageDirectory
		{
			get { return new Java.IO.File(Phone.Folder("sdcard")); }
		}
	}

	[Flags]
	public enum WakeLockFlags
	{
		Partial = 1,
		ScreenDim = 6,
	}

	public sealed class PowerManager : Java.Lang.Object
	{
		internal PowerManager()
		{
		}

		public static PowerManager FromContext(Context context)
		{
			return (PowerManager)context.GetSystemService(Context.PowerService);
		}

		public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag)
		{
			return new WakeLock(tag);
		}

		/// <summary>A counted lock: releasing it more often than it was acquired throws.</summary>
		public sealed class WakeLock : Java.Lang.Object
		{
			int count;

			internal WakeLock(string tag)
			{
				Tag = tag;
			}

			public string Tag { get; }

			public void Acquire()
			{
				lock (Phone.Sync)
				{
					count++;
				}
			}

			public void Release()
			{
				lock (Phone.Sync)
				{
					if (count == 0)
					{
						throw new InvalidOperationException("WakeLock under-locked " + Tag);
					}
					count--;
				}
			}
		}
	}
}
