/*
 * Holds a media file's path and, if asked, deletes the file on disposal. Afterwards Path and
 * GetStream throw ObjectDisposedException. Dispose acts once, the finalizer covers undisposed
 * instances, and delete errors are ignored.
 */
using System;
using System.IO;
using Android.Content;
using Android.OS;
using Android.Provider;

namespace SeldeMex
{
	public sealed class MediaFile : IDisposable
	{
		private bool m_IsDisposed;
		private readonly bool m_DeletePathOnDispose;
		private readonly string m_Path;

		internal MediaFile (string path, bool deletePathOnDispose)
		{
			m_DeletePathOnDispose = deletePathOnDispose;
			m_Path = path;
		}

		public String Path {
			get {
				if (m_IsDisposed)
					throw new ObjectDisposedException (null);

				return m_Path;
			}
		}

		/// <summary>
		/// Each call opens a new read-only stream, which the caller must dispose.
		/// </summary>
		public Stream GetStream ()
		{
			if (m_IsDisposed)
				throw new ObjectDisposedException (null);

			return File.OpenRead (m_Path);
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}
		private void Dispose(bool disposing){
			if (m_IsDisposed)
				return;
			m_IsDisposed = true;
			if (m_DeletePathOnDispose) {
				try {
					File.Delete (m_Path);
				} catch (UnauthorizedAccessException) {
				} catch (DirectoryNotFoundException) {
				} catch (IOException) {
				}
			}
		}
		~MediaFile(){
			Dispose(false);
		}
	}
}
