// Stand-in for the Android platform: the Java.* types the code calls, over .NET.
using System;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject
	{
		static long lastHandle;
		IntPtr handle;

		public Object()
		{
			handle = new IntPtr(Interlocked.Increment(ref lastHandle));
		}

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			this.handle = handle != IntPtr.Zero ? handle : new IntPtr(Interlocked.Increment(ref lastHandle));
		}

		public IntPtr Handle
		{
			get { return handle; }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Frees nothing here, unlike Xamarin.Android, which releases the Java peer's reference.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}

		public static implicit operator Object(string value)
		{
			return value == null ? null : new String(value);
		}

		public static explicit operator string(Object value)
		{
			return value?.ToString();
		}
	}

	public interface ICharSequence : Android.Runtime.IJavaObject
	{
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string value;

		public String(string value)
		{
			this.value = value ?? string.Empty;
		}

		public override string ToString()
		{
			return value;
		}

		public override bool Equals(object obj)
		{
			return obj is String other && other.value == value;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}
	}

	public interface IRunnable : Android.Runtime.IJavaObject
	{
		void Run();
	}

	public sealed class Class : Object
	{
		Class(Type type)
		{
			Type = type;
		}

		public Type Type { get; }

		public string Name
		{
			// This is the .NET type name, not the Java class name.
			get { return Type.FullName; }
		}

		public static Class FromType(Type type)
		{
			return new Class(type);
		}
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public string AbsolutePath
		{
			get { return System.IO.Path.GetFullPath(Path); }
		}

		public override string ToString()
		{
			return Path;
		}
	}
}

namespace Java.Net
{
	// Keeps the namespace in the assembly for the code's using directives (an empty one is not emitted).
	internal static class NamespaceMarker
	{
	}
}

namespace Java.Nio.Channels
{
	internal static class NamespaceMarker
	{
	}
}
