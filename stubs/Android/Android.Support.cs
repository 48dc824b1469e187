// Stand-in for the Android platform: the Android Support libraries (v4, v7, design) as far as the code uses them.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Support.V4.Content
{
	/// <summary>In-process broadcasts to the receivers registered here, with the application as context.</summary>
	public sealed class LocalBroadcastManager : Java.Lang.Object
	{
		static LocalBroadcastManager instance;
		readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
		readonly Context appContext;

		LocalBroadcastManager(Context appContext)
		{
			this.appContext = appContext;
		}

		public static LocalBroadcastManager GetInstance(Context context)
		{
			lock (Phone.Sync)
			{
				if (instance == null)
				{
					instance = new LocalBroadcastManager(context.ApplicationContext ?? context);
				}
				return instance;
			}
		}

		public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (receivers)
			{
				receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
			}
		}

		public void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (receivers)
			{
				receivers.RemoveAll(r => r.Key == receiver);
			}
		}

		List<BroadcastReceiver> Matching(Intent intent)
		{
			lock (receivers)
			{
				return receivers.Where(r => r.Value.HasAction(intent.Action)).Select(r => r.Key).ToList();
			}
		}

		/// <summary>Delivered now, on the calling thread, with this same intent object.</summary>
		public void SendBroadcastSync(Intent intent)
		{
			foreach (BroadcastReceiver receiver in Matching(intent))
			{
				receiver.OnReceive(appContext, intent);
			}
		}
	}

	/// <summary>content://authority/root/&lt;path&gt; URIs for files; the phone's content resolver doesn't open them.</summary>
	public class FileProvider : Java.Lang.Object
	{
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			string path = string.Join("/", file.AbsolutePath.TrimStart('/').Split('/').Select(System.Uri.EscapeDataString));
			return Android.Net.Uri.Parse("content://" + authority + "/root/" + path);
		}
	}
}
