// Stand-in for the Android platform: Google Play services ads and analytics, whose namespaces the code names without using a class of them, and Firebase's push token.
using System.IO;
using Android.Runtime;

namespace Android.Gms.Ads
{
	internal static class NamespaceMarker
	{
	}
}

namespace Android.Gms.Analytics
{
	internal static class NamespaceMarker
	{
	}
}

namespace Firebase.Iid
{
	/// <summary>The app's push token: made once on the phone and kept until its data is cleared; nothing is pushed.</summary>
	public sealed class FirebaseInstanceId : Java.Lang.Object
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

		FirebaseInstanceId()
		{
		}

		public string Token
		{
			get
			{
				lock (Phone.Sync)
				{
					string file = Path.Combine(Phone.Folder("system"), "push-token");
					if (!File.Exists(file))
					{
						File.WriteAllText(file, System.Guid.NewGuid().ToString("N"));
					}
					return File.ReadAllText(file);
				}
			}
		}
	}
}
