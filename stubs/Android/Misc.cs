// Stand-in for the Android platform: the smaller namespaces (Net, Util, Media, Provider, Database, Views, Widget, Preferences, ...).
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Net
{
	/// <summary>An immutable URI reference kept as its text: scheme:[//authority]path[?query][#fragment].</summary>
	public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		readonly string text;

		Uri(string text)
		{
			this.text = text;
			int end = text.IndexOfAny(new[] { ':', '/', '?', '#' });
			int rest = 0;
			if (end > 0 && text[end] == ':')
			{
				Scheme = text.Substring(0, end);
				rest = end + 1;
			}
			if (string.CompareOrdinal(text, rest, "//", 0, 2) == 0)
			{
				int authorityEnd = text.IndexOfAny(new[] { '/', '?', '#' }, rest + 2);
				if (authorityEnd < 0)
				{
					authorityEnd = text.Length;
				}
				Authority = text.Substring(rest + 2, authorityEnd - rest - 2);
				rest = authorityEnd;
			}
			int pathEnd = text.IndexOfAny(new[] { '?', '#' }, rest);
			string encodedPath = text.Substring(rest, (pathEnd < 0 ? text.Length : pathEnd) - rest);
			Path = System.Uri.UnescapeDataString(encodedPath);
			PathSegments = encodedPath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(System.Uri.UnescapeDataString).ToArray();
		}

		public string Scheme { get; }
		public string Authority { get; }
		public string Path { get; }
		internal string[] PathSegments { get; }

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public static Uri FromFile(Java.IO.File file)
		{
			return new Uri("file://" + string.Join("/", file.AbsolutePath.Split('/').Select(System.Uri.EscapeDataString)));
		}

		public override string ToString()
		{
			return text;
		}
	}

	public enum ConnectivityType
	{
		Wifi = 1,
		Wimax = 6,
	}

	public sealed class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo()
		{
		}

		public bool IsConnected
		{
			// Always connected here, where Android reports the network's real state.
			get { return true; }
		}

		public ConnectivityType Type
		{
			// Always Wi-Fi here, whatever network Android would report.
			get { return ConnectivityType.Wifi; }
		}
	}

	/// <summary>The phone's network is Phone.Online: a Wi-Fi connection, or none.</summary>
	public sealed class ConnectivityManager : Java.Lang.Object
	{
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

		internal ConnectivityManager()
		{
		}

		public NetworkInfo ActiveNetworkInfo
		{
			get { return Phone.Online ? new NetworkInfo() : null; }
		}
	}
}

namespace Android.Util
{
	public sealed class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; } = Phone.ScreenWidth;
		public int HeightPixels { get; set; } = Phone.ScreenHeight;
		/// <summary>
		/// These are fixed values, unlike Android, which gives the device's own metrics.
		/// </summary>
		public float Density { get; set; } = 3f;
		public float ScaledDensity { get; set; } = 3f;
		public float Xdpi { get; set; } = 480f;
	}

	public enum ComplexUnitType
	{
		Dip = 1,
		Sp = 2,
		Pt = 3,
		In = 4,
		Mm = 5,
	}

	public static class TypedValue
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Dip:
					return value * metrics.Density;
				case ComplexUnitType.Sp:
					return value * metrics.ScaledDensity;
				case ComplexUnitType.Pt:
					return value * metrics.Xdpi / 72f;
				case ComplexUnitType.In:
					return value * metrics.Xdpi;
				case ComplexUnitType.Mm:
					return value * metrics.Xdpi / 25.4f;
				default:
					return value;
			}
		}
	}

	public static class Log
	{
		static int Write(string level, string tag, string msg)
		{
			Console.Error.WriteLine(level + "/" + tag + ": " + msg);
			// Returns 0, where Android's Log returns the number of bytes written.
			return 0;
		}

		public static int Warn(string tag, string msg)
		{
			return Write("W", tag, msg);
		}

		public static int Error(string tag, string msg)
		{
			return Write("E", tag, msg);
		}
	}
}

namespace Android.Media
{
	/// <summary>The stand-in reads no EXIF data: every tag is absent, so callers get their default.</summary>
	public sealed class ExifInterface : Java.Lang.Object
	{
		public ExifInterface(string filename)
		{
			if (!File.Exists(filename))
			{
				throw new IOException("No such file: " + filename);
			}
		}

		public int GetAttributeInt(string tag, int defaultValue)
		{
			return defaultValue;
		}
	}

	/// <summary>The stand-in has no audio decoder: a prepared source reports a duration of 0 ms.</summary>
	public class MediaPlayer : Java.Lang.Object
	{
		string source;

		public void SetDataSource(string path)
		{
			source = path;
		}

		public void Prepare()
		{
			if (source == null || !File.Exists(source))
			{
				throw new IOException("Prepare failed: " + source);
			}
		}

		public int Duration
		{
			get { return 0; }
		}
	}
}

namespace Android.Provider
{
	public static class MediaStore
	{
		public static class MediaColumns
		{
			public const string Data = "_data";
		}

		public static class Images
		{
			public static class Media
			{
				public static Android.Net.Uri ExternalContentUri
				{
					get { return Android.Net.Uri.Parse("content://media/external/images/media"); }
				}
			}

			public static class ImageColumns
			{
				public const string Data = "_data";
			}
		}

		public static class Video
		{
			public static class Media
			{
				public static Android.Net.Uri ExternalContentUri
				{
					get { return Android.Net.Uri.Parse("content://media/external/video/media"); }
				}
			}
		}

		public static class Audio
		{
			public static class Media
			{
				public static Android.Net.Uri ExternalContentUri
				{
					get { return Android.Net.Uri.Parse("content://media/external/audio/media"); }
				}
			}
		}
	}

	/// <summary>Document URIs have the form content://authority/document/id (or .../tree/t/document/id).</summary>
	public static class DocumentsContract
	{
		public static bool IsDocumentUri(Context context, Android.Net.Uri uri)
		{
			if (uri == null || uri.Scheme != "content")
			{
				return false;
			}
			string[] segments = uri.PathSegments;
			// The authority is not checked here; Android also requires it to name an installed
			// documents provider.
			return (segments.Length == 2 && segments[0] == "document") || (segments.Length == 4 && segments[0] == "tree" && segments[2] == "document");
		}

		public static string GetDocumentId(Android.Net.Uri uri)
		{
			string[] segments = uri.PathSegments;
			int index = Array.IndexOf(segments, "document");
			if (index < 0 || index + 1 >= segments.Length)
			{
				throw new ArgumentException("Invalid URI: " + uri);
			}
			return segments[index + 1];
		}
	}
}

namespace Android.Database
{
	public interface ICursor : IJavaObject
	{
		int GetColumnIndexOrThrow(string columnName);
		bool MoveToFirst();
		string GetString(int columnIndex);
	}

	public abstract class ContentObserver : Java.Lang.Object
	{
	}
}

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context)
		{
			return context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
		}
	}
}


namespace Android.Widget
{
	/// <summary>The stand-in has no animation, so no scroll is ever in progress.</summary>
	public class OverScroller : Java.Lang.Object
	{
		public OverScroller(Context context)
		{
		}

		public bool ComputeScrollOffset()
		{
			return false;
		}
	}
}

namespace Android.Webkit
{
	internal static class NamespaceMarker
	{
	}
}

namespace Android.Hardware
{
	internal static class NamespaceMarker
	{
	}
}

namespace Android.Print
{
	internal static class NamespaceMarker
	{
	}
}
