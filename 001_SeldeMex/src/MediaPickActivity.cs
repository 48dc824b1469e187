using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace SeldeMex
{
	/// <summary>
	/// Picker screen of the media helpers; its result intent names the picked file through these
	/// extras.
	/// </summary>
	public class MediaPickActivity : Activity
	{
		internal const string ExtraUri = "MediaFile";
		internal const string ExtraRemoveUri = "removeFile";
		internal const string ExtraOriginalUri = "originalUri";

		/// <summary>
		/// The picked file is the given path, or the path of data when none is given.
		/// </summary>
		internal static Task<MediaPickedResult> TryGetMediaFileAsync (Context context, int requestCode, string path, bool deleteData, ref Android.Net.Uri originalUri, Android.Net.Uri data, string directory, string cameraImageName)
		{
			if (string.IsNullOrEmpty (path) && data != null)
				path = data.Path;
			return Task.FromResult (new MediaPickedResult (path, deleteData));
		}
	}

	internal class MediaPickedResult
	{
		private readonly string path;
		private readonly bool deletePathOnDispose;

		internal MediaPickedResult (string path, bool deletePathOnDispose)
		{
			this.path = path;
			this.deletePathOnDispose = deletePathOnDispose;
		}

		internal Task<MediaFile> ConvertMediaFile ()
		{
			if (string.IsNullOrEmpty (path) || !File.Exists (path))
				return Task.FromException<MediaFile> (new MediaFileNotFoundException (path));
			return Task.FromResult (new MediaFile (path, deletePathOnDispose));
		}
	}
}
