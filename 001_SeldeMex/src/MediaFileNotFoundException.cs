/*
 * Exception for a missing media file; it keeps the path in Path and appends it to the message.
 */
using System;

namespace SeldeMex
{
	public class MediaFileNotFoundException : Exception
	{
		public MediaFileNotFoundException (string path)
			: base ("No media file was found at the location: " + path)
		{
			Path = path;
		}

		public MediaFileNotFoundException (string path, Exception innerException)
			: base ("No media file was found at the location: " + path, innerException)
		{
			Path = path;
		}

		public string Path { get; private set; }
	}
}
